/*
 * Shape of the installed-games store: each integer key maps to an install path plus a dictionary
 * whose keys name game folders under that path.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.UnInstall.InstalledGameStorage
{
    public class GameInfo
    {
        public string InstallationPath { get; set; }
        public Dictionary<string, string> InsalledGames { get; set; }
    }

    public class GameStorage
    {
        public readonly Dictionary<int, GameInfo> InstalledGames = new Dictionary<int, GameInfo>();
    }
}
