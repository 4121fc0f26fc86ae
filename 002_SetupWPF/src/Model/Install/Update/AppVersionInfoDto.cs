/*
 * JSON version answer mapped by attribute names onto public fields. ToString joins Version and
 * BuildVersion with a hyphen, so 1.4 and 210 give 1.4-210.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Install.Update
{
    public class AppVersionInfoDto
    {
        [JsonProperty("version")] public string Version;
        [JsonProperty("relevantVersion")] public string RelevantVersion;
        [JsonProperty("buildVersion")] public string BuildVersion;
        [JsonProperty("updateType")] public UpdateType Type;
        [JsonProperty("link")] public string BundleLink;
        [JsonProperty("size")] public long Size;

        public override string ToString()
        {
            return Version + "-" + BuildVersion;
        }
    }
}
