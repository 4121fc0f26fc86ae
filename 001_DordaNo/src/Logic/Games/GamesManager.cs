/*
 * Keeps the record of installed standalone games in a binary file inside the given app directory.
 * The constructor loads that file if it exists and otherwise starts with empty storage. Each
 * InstallGame call updates the in-memory storage and then rewrites the whole file. The storage's
 * two dictionaries are serialized together by BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace DordaNo.Logic.Games
{
    public class GamesManager
    {
        private const string GamesInfoFileName = "GamesInfo.gsfn";

        private readonly string _gameInfoLocalPath;

        private readonly GamesInfoStorage _storage = new GamesInfoStorage();

        public GamesManager(string appLocalDirectory)
        {
            _gameInfoLocalPath = Path.Combine(appLocalDirectory, GamesInfoFileName);
            if (File.Exists(_gameInfoLocalPath))
            {
                using (var stream = File.OpenRead(_gameInfoLocalPath))
                {
                    // Replaces the empty storage from the field initializer; a file holding
                    // another type makes the cast throw from the constructor.
                    _storage = (GamesInfoStorage)new BinaryFormatter().Deserialize(stream);
                }
            }
        }

        public void InstallGame(StandaloneGame game)
        {
            // Remove then Add gives replace semantics, because Add alone throws ArgumentException
            // on an id already present.
            if (_storage.InstalledGamesById.ContainsKey(game.Id))
            {
                _storage.InstalledGamesById.Remove(game.Id);
            }

            _storage.InstalledGamesById.Add(game.Id, game);
            // Keys are folder names: a folder installed again points at the game's id anew.
            _storage.InstalledDirectoryByGameId[game.InstalledDirectoryName] = game.Id;
            SaveInfoToStorage(_storage, _gameInfoLocalPath);
        }

        [Serializable]
        private class GamesInfoStorage
        {
            public Dictionary<int, Game> InstalledGamesById = new Dictionary<int, Game>();

            public Dictionary<string, int> InstalledDirectoryByGameId = new Dictionary<string, int>();
        }

        private void SaveInfoToStorage(GamesInfoStorage gameInfo, string path)
        {
            // A serialization or file error reaches the caller: the game was not recorded.
            File.WriteAllBytes(path, SerializeToBytes(gameInfo));
        }

        private byte[] SerializeToBytes(object data)
        {
            // Null data gives an empty byte array, so the file is written empty.
            if (data == null)
                return new byte[0];

            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, data);
                // ToArray copies only the bytes written, not the stream's spare buffer capacity.
                return ms.ToArray();
            }
        }
    }
}
