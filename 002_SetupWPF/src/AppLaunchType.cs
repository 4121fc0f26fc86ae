namespace SetupWPF
{
    public enum AppLaunchType
    {
        Install,
        Remove,
        UninstallQuiet,
        InstallSilent,
        BackgroundUpdate
    }
}
