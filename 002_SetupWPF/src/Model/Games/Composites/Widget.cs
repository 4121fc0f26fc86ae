/*
 * One named widget inside a child, with a type string and the model it carries.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{ 
    public class Widget {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("model")]
        public WidgetModel Model { get; set; }
    }
}
