/*
 * One installer theme: links, display strings, images, a repeater list of benefits, and the
 * template options that GameThemeManager uses to pick a theme.
 */
using Newtonsoft.Json;
using SetupWPF.Base.Extensions;

namespace SetupWPF.Model.Games.Composites
{
    public class InstallerTheme {
        [JsonProperty("links")]
        public Components Links { get; set; }

        [JsonProperty("strings")]
        public InstallerThemeStrings Strings { get; set; }

        [JsonProperty("images")]
        public Images Images { get; set; }

        [JsonProperty("template_options")]
        public TemplateOptions TemplateOptions { get; set; }

        [JsonProperty("repeaters")]
        public InstallerThemeRepeaters Repeaters { get; set; }
    }

}
