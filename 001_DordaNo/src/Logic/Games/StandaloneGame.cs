using System;

namespace DordaNo.Logic.Games
{
    /// <summary>
    /// Required so the binary formatter can write this game inside the saved storage.
    /// </summary>
    [Serializable]
    public class StandaloneGame : Game
    {
        public string Version { get; set; }
        /// <summary>
        /// Название папки с установленной игрой (не полный путь)
        /// </summary>
        public string InstalledDirectoryName{ get; set; }

        /// <summary>
        /// Fixes the type at creation, because the setter is protected.
        /// </summary>
        public StandaloneGame()
        {
            IntegrationType = IntegrationType.Standalone;
        }
    }
}
