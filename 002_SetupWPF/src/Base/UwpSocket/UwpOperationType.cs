namespace SetupWPF.Base.UwpSocket
{
    /// <summary>
    /// Message types of the UWP socket (UwpMessage.TypeId).
    /// </summary>
    public static class UwpOperationType
    {
        public const int SendProgress = 1;
        public const int Interrupt = 2;
    }
}
