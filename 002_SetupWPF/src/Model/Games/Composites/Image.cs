/*
 * A single image reference whose href stays a plain string.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 

    public class Image
    {
        [JsonProperty("href")]
        public string Href { get; set; } 
    }
}
