namespace SetupWPF.Analytics
{
    public enum UninstallType
    {
        KeepData,
        CleanData
    }
}
