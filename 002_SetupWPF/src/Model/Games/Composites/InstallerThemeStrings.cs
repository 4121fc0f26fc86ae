/*
 * Display text of a theme: a title, a description, progress messages, the action button label and
 * five slider captions, each mapped from a camelCase JSON key.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 

    public class InstallerThemeStrings
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("progressStatus")]
        public string ProgressStatus { get; set; }

        /// <summary>
        /// The JSON key progressStatusLastStep fills ProgressStatusLast.
        /// </summary>
        [JsonProperty("progressStatusLastStep")]
        public string ProgressStatusLast { get; set; }

        [JsonProperty("actionButtonName")]
        public string ActionButtonName { get; set; }

        [JsonProperty("sliderText1")]
        public string SliderText1 { get; set; }

        [JsonProperty("sliderText2")]
        public string SliderText2 { get; set; }

        [JsonProperty("sliderText3")]
        public string SliderText3 { get; set; }

        [JsonProperty("sliderText4")]
        public string SliderText4 { get; set; }

        [JsonProperty("sliderText5")]
        public string SliderText5 { get; set; }
    }
}
