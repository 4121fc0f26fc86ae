using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using DordaNo;
using DordaNo.Logic.Games;
using Xunit;

namespace SetupWPF.Tests
{
    public class GamesInfoFixerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dordano-" + Guid.NewGuid().ToString("N"));

        public GamesInfoFixerTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private IDictionary ReadGames()
        {
            using (var stream = File.OpenRead(Path.Combine(_folder, "GamesInfo.gsfn")))
            {
                var storage = new BinaryFormatter().Deserialize(stream);
                return (IDictionary)storage.GetType().GetField("InstalledGamesById").GetValue(storage);
            }
        }

        [Fact]
        public void Fix_WritesTheGameIntoGamesInfoFile()
        {
            new GamesInfoFixer().Fix(_folder, 42, "Solitaire", "1.2.3");

            var game = Assert.IsType<StandaloneGame>(Assert.Single(ReadGames().Values));
            Assert.Equal(42, game.Id);
            Assert.Equal("Solitaire", game.InstalledDirectoryName);
            Assert.Equal("1.2.3", game.Version);
            Assert.Equal(IntegrationType.Standalone, game.IntegrationType);
        }

        [Fact]
        public void Fix_KeepsTheGamesSavedBefore_AndReplacesAGameInstalledAgain()
        {
            new GamesInfoFixer().Fix(_folder, 7, "Solitaire", "1.0");
            new GamesInfoFixer().Fix(_folder, 8, "Chess", "1.0");
            new GamesInfoFixer().Fix(_folder, 7, "Solitaire", "2.0");

            var games = ReadGames();
            Assert.Equal(2, games.Count);
            Assert.Equal("2.0", Assert.IsType<StandaloneGame>(games[7]).Version);
            Assert.Equal("Chess", Assert.IsType<StandaloneGame>(games[8]).InstalledDirectoryName);
        }
    }
}
