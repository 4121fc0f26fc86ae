namespace SetupWPF.Model.ErrorHandle
{
    // Sent to the error tracker as int.
    public enum ExceptionSource
    {
        Unknown = 0,
        Download,
        UpdateWithUi,
        UpdateNoUi,
        Uninstall,
        ServiceError,
        ShortcutInstall,
        ShortcutUninstall,
        ManuallyUpdate,
        BackgroundUpdate
    }
}
