/*
 * Flat error report that ErrorBuilder fills and ErrorTracker posts field by field. Platform
 * defaults to 1, and ExceptionSource holds an ExceptionSource value as an int.
 */
namespace SetupWPF.Model.ErrorHandle
{
    public class Error
    {
        public int Platform { get; set; } = 1;
        public string Guid { get; set; }
        
        public string Os { get; set; }
        public string ErrorCode { get; set; }
        public string StackTrace { get; set; }
        public string Data { get; set; }
        
        public int ExceptionSource { get; set; }
        public bool IsFatal { get; set; }
        public string Version { get; set; }
        public string BuildVersion { get; set; }
        public string DeviceId { get; set; }
    }
}
