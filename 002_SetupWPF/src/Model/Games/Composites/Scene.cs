/*
 * Root of the installer content response: an array of children.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 
    public class Scene
    {
        [JsonProperty("children")]
        public Child[] Children { get; set; }
    }

}
