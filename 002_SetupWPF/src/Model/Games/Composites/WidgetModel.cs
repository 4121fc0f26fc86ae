/*
 * A widget's content: links, images, template options and components, all in the Components shape,
 * plus repeaters that carry the installer themes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SetupWPF.Model.Games.Composites
{ 
    public class WidgetModel {
        [JsonProperty("links")]
        public Components Links { get; set; }

        /// <summary>
        /// A free-form key/value map, unlike the fixed string classes used for themes.
        /// </summary>
        [JsonProperty("strings")]
        public Dictionary<string, string> Strings { get; set; }

        [JsonProperty("images")]
        public Components Images { get; set; }

        [JsonProperty("template_options")]
        public Components TemplateOptions { get; set; }

        [JsonProperty("repeaters")]
        public ModelRepeaters Repeaters { get; set; }

        [JsonProperty("components")]
        public Components Components { get; set; }
    }
}
