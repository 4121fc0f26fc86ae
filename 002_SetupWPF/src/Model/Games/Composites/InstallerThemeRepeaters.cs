/*
 * Holds the array of benefit entries that belong to one theme.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 

    public class InstallerThemeRepeaters
    {
        [JsonProperty("installerBenefits")]
        public InstallerBenefit[] InstallerBenefits { get; set; }
    }
}
