/*
 * Text of one installer benefit: only its title.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 


    public class InstallerBenefitStrings
    {
        [JsonProperty("title")]
        public string Title { get; set; }

    }
}
