using Newtonsoft.Json;

namespace SetupWPF.Analytics
{
    // Traffic source marks of an installer log.
    public class MarketingDataDto
    {
        [JsonProperty("source")] public string Source;
        [JsonProperty("medium")] public string Medium;
        [JsonProperty("campaign")] public string Campaign;
        [JsonProperty("content")] public string Content;
        [JsonProperty("term")] public string Term;
    }
}
