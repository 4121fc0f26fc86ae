namespace SetupWPF.Analytics
{
    // How an update was started (installer logs).
    public enum UpdateType
    {
        BackgroundUpdate,
        ForceUpdate
    }
}
