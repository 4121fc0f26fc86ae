/*
 * Deserialized answer about one game: its folder name, download URL and version.
 */
using Newtonsoft.Json;
namespace SetupWPF.Model.Games.Deeplinks
{
    public class GameInfo
    {
        [JsonProperty("dirName")] public string DirName;
        [JsonProperty("urlToDownload")] public string UrlToLoad;
        [JsonProperty("version")] public string Version;
    }
}
