/*
 * One child of a Scene: an id, a type string and the widgets it contains, mapped from JSON.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{
    public class Child {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("widgets")]
        public Widget[] Widgets { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
