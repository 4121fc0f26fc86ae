using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SetupWPF.Model.Games;

namespace SetupWPF.Model.Payloads
{
    // The setup's payload JSON (member names matched case-insensitively).
    public class PayloadData
    {
        public string DesktopApiUrl;
        public string CollectorApiUrl;
        public int LanguageId;
        public string ThemeId;
        public GameId? GameId;
        public int? AppId;
        public bool PlayVideoOnInstall;
        public bool PlaySoundOnStart;
        public TrafficSource TrafficSource;
        public JObject AnalyticalCustomData;
        public List<string> GoogleAnalyticsUUID;
    }
}
