using Newtonsoft.Json;

namespace SetupWPF.Model.ErrorHandle
{
    public class AddExceptionLogItem
    {
        [JsonProperty("guid")]
        public string Guid { get; set; }
        [JsonProperty("OS")]
        public string OS { get; set; }
        [JsonProperty("stackTrace")]
        public string StackTrace { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }
        [JsonProperty("exceptionSource")]
        public int ExceptionSource { get; set; }
        [JsonProperty("isFatal")]
        public bool IsFatal { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("buildVersion")]
        public string BuildVersion { get; set; }
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }
    }
}
