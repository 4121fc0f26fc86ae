using SetupWPF.Base.Extensions;
using SetupWPF.Base.Logging;
using SetupWPF.Model.UnInstall.InstalledGameStorage;
using SetupWPF.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Path = System.IO.Path;
using System.Threading;
using SetupWPF.Model.Steps;

namespace SetupWPF.Model.UnInstall.Steps
{
    public class RemoveFilesStep : IProcessStep
    {
        private string _filePath;

        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;
        public RemoveFilesStep(string filePath)
        {
            _filePath = filePath;
        }
        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                _filePath = Path.Combine(new DirectoryInfo(_filePath).Parent.FullName, Resources.ProductName);

                Logger.Log("RemoveFilesStep.filePath: " + _filePath);

                RemoveGamesBinaries();
                RemoveFiles();
            }
            catch (Exception e)
            {
                Logger.Log("RemoveFilesStep.filePath: " + _filePath + " " + e.Message);
                return;
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RemoveGamesBinaries()
        {
            var gameStoragePath = Path.Combine(_filePath, "gamestorage.gsfn");
            var games = GetInstalledGames(gameStoragePath);
            foreach (var game in games)
            {
                try
                {
                    Directory.Delete(game, true);
                }
                catch (Exception e)
                {
                    Logger.LogError($"[Games binaries removing  failed. path:{game} {e}");
                    TryRemoveFolderWithCmd(game);
                }
            }
        }

        private IEnumerable<string> GetInstalledGames(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return Enumerable.Empty<string>();
                }

                var content = File.ReadAllText(filePath);
                var storage = content.DeserializeTo<GameStorage>();
                if (storage == null)
                {
                    return Enumerable.Empty<string>();
                }

                return storage.InstalledGames
                .Where(
                    x => !string.IsNullOrEmpty(x.Value.InstallationPath) && x.Value.InsalledGames != null)
                .SelectMany(x => x.Value.InsalledGames.Keys.Select(y => Path.Combine(x.Value.InstallationPath, y)))
                .ToList();
            }
            catch
            {
                return Enumerable.Empty<string>();
            }
        }

        private void RemoveFiles()
        {
            try
            {
                if (_filePath != null && Directory.Exists(_filePath))
                {
                    Directory.Delete(_filePath, true);
                }
            }
            catch (Exception e)
            {
                // Files may still be locked. Try again.
                Thread.Sleep(2000);
                try
                {
                    Directory.Delete(_filePath, true);
                }
                catch (Exception ex)
                {
                    OnError?.Invoke(this, EventArgs.Empty);
                    Logger.LogError($"[RemoveFilesStep - RemoveFiles] {ex}");
                }
            }
        }

        private void TryRemoveFolderWithCmd(string folderPath)
        {
            try
            {
                if (folderPath != null && folderPath.IndexOfAny(new[] { '"', '%' }) >= 0)
                {
                    Logger.LogError($"[Games binaries removing with cmd command skipped. path:{folderPath}");
                    return;
                }

                using var process = new Process
                {
                    StartInfo =
                    {
                        FileName = "cmd.exe",
                        Arguments =  $"/c rmdir /s /q \"{folderPath}\"",
                        UseShellExecute = false
                    }
                };
                process.Start();
            }
            catch (Exception e)
            {
                Logger.LogError($"[Games binaries removing with cmd command failed. path:{folderPath} {e}");
            }
        }
    }
}
