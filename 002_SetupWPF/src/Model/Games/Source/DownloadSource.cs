/*
 * Response of GetDownloadSourceTypeCmd: the sourceType value, mapped to an enum.
 */
using Newtonsoft.Json;

namespace SetupWPF.Model.Games.Source
{
    public class DownloadSource
    {
        [JsonProperty("sourceType")]
        public SetupWPF.Model.Games.DownloadSource.DownloadSourceType SourceType;
    }
}
