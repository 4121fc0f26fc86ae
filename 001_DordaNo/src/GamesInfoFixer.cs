using System;
using DordaNo.Logic.Games;

namespace DordaNo
{
    /// <summary>
    /// Класс создан для фикса получением инфо игры, куда входит игровой id и название папки установленной игры
    /// Т.к.прежняя версия GamesManager не сохраняется надо заповнить словарь с информацией
    /// </summary>
    public class GamesInfoFixer
    {
        /// <summary>
        /// Each call builds a new manager, which reads the info file under appPath, adds the game
        /// and saves the file again.
        /// </summary>
        public void Fix(string appPath, int gameId, string name, string version)
        {
            GamesManager gm = new GamesManager(appPath);
            // The name is the folder name only, not a full path.
            gm.InstallGame(new StandaloneGame() { Id = gameId, InstalledDirectoryName = name, Version = version });
        }
    }
}
