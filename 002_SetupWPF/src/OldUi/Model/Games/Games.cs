using global::Newtonsoft.Json;

namespace OldUi.Model.Games
{
    internal class GameContent
    {
        #region Public Fields

        [JsonProperty("id")]
        public long Id;

        [JsonProperty("isenabled")]
        public bool IsEnabled;

        #endregion
    }

    public class GameInfo
    {
        #region Public Fields

        [JsonProperty("game_id")]
        public int Gameid;

        [JsonProperty("iframe")]
        public string Iframe;

        [JsonProperty("supportedplatform")]
        public SupportedPlatform SupportedPlatform;

        [JsonProperty("urltoload")]
        public string UrlToLoad;

        [JsonProperty("game")]
        public Game Game;

        #endregion
    }

    public class Game
    {
        #region Public Fields

        [JsonProperty("gamescontent")]
        public int GameServerId;

        #endregion
    }

    public class SupportedPlatform
    {
        #region Public Fields

        [JsonProperty("gamesupportedplatform")]
        public int[] GameSupportedPlatform;

        #endregion
    }

    public class GameSupported
    {
        #region Public Fields

        [JsonProperty("appname")]
        public string AppName;

        [JsonProperty("id")]
        public int Id;

        [JsonProperty("platform")]
        public Platform Platform;

        [JsonProperty("urltoload")]
        public string UrlToLoad;

        [JsonProperty("version")]
        public int Version;

        #endregion
    }

    public class Platform
    {
        #region Public Fields

        [JsonProperty("platform")]
        public PlatformType Type;

        #endregion
    }
}
