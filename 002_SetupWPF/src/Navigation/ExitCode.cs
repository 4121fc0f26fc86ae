namespace SetupWPF.Navigation
{
    /// <summary>
    /// Exit codes handed to Burn on shutdown.
    /// </summary>
    public enum ExitCode
    {
        // ERROR_INSTALL_USEREXIT: the user cancelled.
        Canceled = 1602
    }
}
