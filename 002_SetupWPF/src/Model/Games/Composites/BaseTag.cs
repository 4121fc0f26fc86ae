/*
 * JSON shape holding a single href, which Newtonsoft deserializes into a Uri.
 */
using System;
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Composites
{
    public class BaseTag {
        [JsonProperty("href")]
        public Uri Href { get; set; }
    }
}
