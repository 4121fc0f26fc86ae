/*
 * Deletes installed game folders and then the product folder as an uninstall step. Execute first
 * rewrites the shared _installFolder to a sibling of the given folder named by
 * Resources.ProductName, and both helpers read that field afterwards. Game folders come from a
 * serialized game-storage file inside that folder; each folder that fails to delete falls back to
 * a detached cmd rmdir. The product folder gets one retry after a two-second pause, and OnError
 * fires only if that retry fails.
 */
using SetupWPF.Base.Extensions;
using SetupWPF.Base.Logging;
using SetupWPF.Model.UnInstall.InstalledGameStorage;
using SetupWPF.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SetupWPF.Model.Steps;

namespace SetupWPF.Model.UnInstall.Steps
{
    public class RemoveFilesStep : IProcessStep
    {
        private string _installFolder;

        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;
        public RemoveFilesStep(string installFolder)
        {
            _installFolder = installFolder;
        }
        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                // The field is replaced: for C:\Apps\X it becomes C:\Apps plus ProductName. A
                // drive root has no parent, so the exception is only logged and Finish is still
                // raised.
                _installFolder = Path.Combine(new DirectoryInfo(_installFolder).Parent.FullName, Resources.ProductName);

                Logger.Log("RemoveFilesStep.filePath: " + _installFolder);

                // Games go first because the storage file listing them lives inside the folder
                // that RemoveFiles deletes.
                RemoveGamesBinaries();
                RemoveFiles();
            }
            catch (Exception e)
            {
                // Failures at this level are logged only; OnError is not raised.
                Logger.Log("RemoveFilesStep.filePath: " + _installFolder + " " + e.Message);
                return;
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RemoveGamesBinaries()
        {
            var gameStoragePath = Path.Combine(_installFolder, Resources.GameStorage);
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
                    // One failed game folder does not stop the loop; the rest are still tried.
                    TryRemoveFolderWithCmd(game);
                }
            }
        }

        /// <summary>
        /// Any failure to read or parse yields an empty list, so the product folder is still
        /// removed.
        /// </summary>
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

                // Entries with an empty installation path or no game map are dropped; path
                // D:\Games with keys A and B yields D:\Games\A and D:\Games\B. ToList forces
                // evaluation inside the try, so a null entry throws here and is caught.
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
                // A null or missing folder is skipped without error.
                if (_installFolder != null && Directory.Exists(_installFolder))
                {
                    Directory.Delete(_installFolder, true);
                }
            }
            catch (Exception e)
            {
                // Files may still be locked. Try again.
                Thread.Sleep(2000);
                // Second and last attempt; its failure is the only source of OnError in this
                // class.
                try
                {
                    Directory.Delete(_installFolder, true);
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
                // A double quote or percent sign is skipped because either could end the quoted
                // argument or be expanded by cmd.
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
                // The process is not waited on; disposing it releases the handle without stopping
                // cmd, so the outcome is never checked.
                process.Start();
            }
            catch (Exception e)
            {
                Logger.LogError($"[Games binaries removing with cmd command failed. path:{folderPath} {e}");
            }
        }
    }
}
