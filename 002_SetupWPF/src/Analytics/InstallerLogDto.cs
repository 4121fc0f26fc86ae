using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;

namespace SetupWPF.Analytics
{
    // Body of the installer logs API.
    public class InstallerLogDto
    {
        [JsonProperty("type"), JsonConverter(typeof(StringEnumConverter))]
        public LogType Type { get; set; }

        [JsonProperty("updateType"), JsonConverter(typeof(StringEnumConverter))]
        public UpdateType? UpdateType { get; set; }

        [JsonProperty("uninstallType"), JsonConverter(typeof(StringEnumConverter))]
        public UninstallType? UninstallType { get; set; }

        [JsonProperty("marketing")]
        public MarketingDataDto Marketing { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("buildVersion")]
        public string BuildVersion { get; set; }

        [JsonProperty("date")]
        public DateTime Date { get; set; }

        public static InstallerLogDto CreateDefault()
        {
            return new InstallerLogDto
            {
                DeviceId = App.Get<DeviceManager>().GetIdentifier(),
                Version = ResourcesConfig.GetVersion(),
                BuildVersion = ResourcesConfig.GetBuildVersion(),
                Date = DateTime.UtcNow
            };
        }
    }
}
