/*
 * Three slider video strings for low, medium and high; widget models and benefits reuse this shape
 * for links, images and template options.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 

    public class Components
    {
        [JsonProperty("sliderVideoLow")]
        public string SliderVideoLow { get; set; }
	    [JsonProperty("sliderVideoMedium")]
	    public string SliderVideoMedium { get; set; }
	    [JsonProperty("sliderVideoHigh")]
	    public string SliderVideoHigh { get; set; }
    }
}
