/*
 * Named image slots of an installer theme: an intro image, its animation, a game preview, game art
 * and seven slider images, each an Image with an href. A key missing from the JSON leaves its
 * property null.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 

    public class Images
    {
        [JsonProperty("intro")]
	    public Image Intro { get; set; }

	    [JsonProperty("introAnimation")]
	    public Image IntroAnimation { get; set; }

	    /// <summary>
	    /// The JSON key gamePreview fills the property named Image.
	    /// </summary>
	    [JsonProperty("gamePreview")]
	    public Image Image { get; set; }

        [JsonProperty("gameArt")]
        public Image GameArt { get; set; }

	    [JsonProperty("sliderImage1")]
	    public Image SliderImage1 { get; set; }

	    [JsonProperty("sliderImage2")]
	    public Image SliderImage2 { get; set; }

	    [JsonProperty("sliderImage3")]
	    public Image SliderImage3 { get; set; }

	    [JsonProperty("sliderImage4")]
	    public Image SliderImage4 { get; set; }

	    [JsonProperty("sliderImage5")]
	    public Image SliderImage5 { get; set; }

        [JsonProperty("sliderImage6")]
	    public Image SliderImage6 { get; set; }

        [JsonProperty("sliderImage7")]
	    public Image SliderImage7 { get; set; }

    }
}
