/*
 * Holds the installerThemes array inside a widget model's repeaters.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{
    public class ModelRepeaters
    {
        [JsonProperty("installerThemes")]
        public InstallerTheme[] InstallerThemes { get; set; }
    }
}
