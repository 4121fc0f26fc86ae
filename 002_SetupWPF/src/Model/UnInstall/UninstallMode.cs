namespace SetupWPF.Model.UnInstall
{
    public enum UninstallMode
    {
        LeaveContent,
        All
    }
}
