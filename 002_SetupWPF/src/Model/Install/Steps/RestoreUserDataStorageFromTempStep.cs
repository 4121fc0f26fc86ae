using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Undoes BackupUserDataStorageToTempStep: copies the user data files (and, for a non-migrated install, the icons and
    /// cache folders) from the temp folder into the install folder.
    /// </summary>
    public class RestoreUserDataStorageFromTempStep : IProcessStep
    {
        private readonly string _installFolder;
        private readonly string _tempFolder;
        private readonly bool _isMigratedBraredexPlay;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RestoreUserDataStorageFromTempStep(string installFolder, string tempFolder, bool isMigratedBraredexPlay)
        {
            _installFolder = installFolder;
            _tempFolder = tempFolder;
            _isMigratedBraredexPlay = isMigratedBraredexPlay;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            if (string.IsNullOrEmpty(_installFolder) || !Directory.Exists(_tempFolder))
            {
                Finish?.Invoke(this, EventArgs.Empty);
                return;
            }

            RestoreFile(Resources.KeyValueStorageFileName);
            RestoreFile(Resources.GamesInfo);
            RestoreFile(Resources.GameStorage);

            if (!_isMigratedBraredexPlay)
            {
                RestoreFolder(Resources.IconsFolderName);
                RestoreFolder(Resources.CacheFolderName);
            }

            Finish?.Invoke(this, EventArgs.Empty);
        }

        private void RestoreFile(string fileName)
        {
            var sourcePath = Path.Combine(_tempFolder, fileName);
            if (!File.Exists(sourcePath)) return;

            try
            {
                Directory.CreateDirectory(_installFolder);
                File.Copy(sourcePath, Path.Combine(_installFolder, fileName), true);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[{nameof(RestoreFile)}] {e}");
                App.Get<ErrorTracker>().Track(e.AsError());
            }
        }

        private void RestoreFolder(string folderName)
        {
            var sourcePath = Path.Combine(_tempFolder, folderName);
            if (!Directory.Exists(sourcePath)) return;

            try
            {
                new DirectoryInfo(sourcePath).CopyTo(new DirectoryInfo(Path.Combine(_installFolder, folderName)));
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[{nameof(RestoreFolder)}] {e}");
                App.Get<ErrorTracker>().Track(e.AsError());
            }
        }
    }
}
