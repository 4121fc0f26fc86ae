namespace SetupWPF.Navigation
{
    /// <summary>
    /// Pages the NavigationManager can show.
    /// </summary>
    public enum Step
    {
        Preloader,
        GameThemeInstall,
        GameThemeIntro,
        GameThemeInprogress,
        GameThemeVideoProgress,
        SelectInstallFolder,
        AlreadyMobilePlayer,
        AbortInstall,
        InstallIsAborted,
        GameAlreadyInstalled,
        AntivirusQuestionary,
        DeleteConfirm,
        DeleteQuestionary,
        DeleteProcess
    }
}
