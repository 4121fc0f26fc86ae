using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SetupWPF.Analytics
{
    // Body of the collector's api/event.
    public class CollectorEventDto
    {
        [JsonProperty("eventName")] public string EventName;
        [JsonProperty("data")] public string Data;
        [JsonProperty("category")] public string Category;
        [JsonProperty("action")] public string Action;
        [JsonProperty("label")] public string Label;
        [JsonProperty("analyticalCustomData")] public JObject AnalyticalCustomData;
        [JsonProperty("deviceId")] public string DeviceId;
        [JsonProperty("version")] public string Version;
        [JsonProperty("buildVersion")] public string BuildVersion;
    }
}
