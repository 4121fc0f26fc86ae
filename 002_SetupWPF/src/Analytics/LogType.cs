namespace SetupWPF.Analytics
{
    public enum LogType
    {
        AppUpdate,
        InstallStart,
        InstallClose,
        AppUninstall,
        InstallContinue,
        InstallFinish,
        InstallChange
    }
}
