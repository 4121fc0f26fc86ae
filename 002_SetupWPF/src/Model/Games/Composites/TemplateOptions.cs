/*
 * Per-theme options, all kept as strings. GameThemeManager parses GameId as an int, compares
 * InstallerType and FlowType as text, matches ThemeId exactly, and parses the disk-space figure as
 * a long.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{
    public class TemplateOptions
    {
        [JsonProperty("gameId")]
        public string GameId { get; set; }

        [JsonProperty("flowType")]
        public string FlowType { get; set; }

		[JsonProperty("requiredDiskSpaceAmountMb")]
		public string RequiredDiskSpaceAmountMb { get; set; }

        [JsonProperty("installer_type")]
		public string InstallerType { get; set; }
        
        [JsonProperty("syncMobile")]
	    public string SyncMobile { get; set; }

        [JsonProperty("theme_id")]
	    public string ThemeId { get; set; }

    }
}
