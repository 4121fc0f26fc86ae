/*
 * One benefit entry of a theme: a title string plus links, images and template options, all three
 * typed as the slider-video Components shape.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 
    public class InstallerBenefit {
        [JsonProperty("links")]
        public Components Links { get; set; }

        [JsonProperty("strings")]
        public InstallerBenefitStrings Strings { get; set; }

        [JsonProperty("images")]
        public Components Images { get; set; }

        [JsonProperty("template_options")]
        public Components TemplateOptions { get; set; }
    }
}
