namespace SetupWPF.Base.UwpSocket
{
    /// <summary>
    /// Envelope sent over the socket: a type id plus a payload that is itself a JSON string.
    /// </summary>
    public class UwpMessage
    {
        public string Message { get; set; }
        public int TypeId { get; set; }
    }
}
