/*
 * Copies user data from a previous installation into a temporary folder. The constructor chooses
 * the source folder: for a non-migrated install it narrows the given folder to a subfolder named
 * by the old executable resource, and otherwise it uses the folder as given. Execute copies three
 * named files, and for non-migrated installs only, two folders as well. Sources that are missing
 * are skipped without any event. Each failed copy raises OnError and is logged, and the remaining
 * copies still run, so OnError can fire several times before Finish.
 */
using SetupWPF.Base.Extensions;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class BackupUserDataStorageToTempStep : IProcessStep
    {
        private readonly string _installFolder;
        private readonly string _tempFolder;
        private readonly bool _isMigratedBraredexPlay;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public BackupUserDataStorageToTempStep(string installFolder, string tempFolder, bool isMigratedBraredexPlay)
        {
            _tempFolder = tempFolder;
            _installFolder = installFolder;
            _isMigratedBraredexPlay = isMigratedBraredexPlay;

            // A null or empty folder is kept as it is so that Execute can treat it as nothing to
            // back up; Path.Combine("", name) would otherwise produce a bare relative name.
            if (!isMigratedBraredexPlay && !string.IsNullOrEmpty(installFolder))
            {
                _installFolder = Path.Combine(installFolder, Resources.OldExecutableFileName);
            }
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            // No previous folder means nothing to save; Finish is still raised so the following
            // steps continue.
            if (string.IsNullOrEmpty(_installFolder))
            {
                Finish?.Invoke(this, EventArgs.Empty);
                return;
            }

            SaveFileToTempFolder(_installFolder, Resources.KeyValueStorageFileName, _tempFolder);
            SaveFileToTempFolder(_installFolder, Resources.GamesInfo, _tempFolder);
            SaveFileToTempFolder(_installFolder, Resources.GameStorage, _tempFolder);

            // The icons and cache folders are copied only from the non-migrated layout.
            if (!_isMigratedBraredexPlay)
            {
                SaveFolderToTempFolder(_installFolder, Resources.IconsFolderName, _tempFolder);
                SaveFolderToTempFolder(_installFolder, Resources.CacheFolderName, _tempFolder);
            }

            Finish?.Invoke(this, EventArgs.Empty);
        }

        private void SaveFileToTempFolder(string installFolder, string fileName, string tempFolder)
        {
            var sourcePath = Path.Combine(installFolder, fileName);
            if (!File.Exists(sourcePath)) return;

            // The temp folder is created only after the source is known to exist, so nothing is
            // created when there is nothing to save.
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            try
            {
                string destinationPath = Path.Combine(tempFolder, fileName);
                // Overwrite is true, so a copy left in the temp folder by an earlier run is
                // replaced instead of causing an exception.
                File.Copy(sourcePath, destinationPath, true);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[{nameof(SaveFileToTempFolder)}] {e}");
            }
        }

        private void SaveFolderToTempFolder(string installFolder, string folderName, string tempFolder)
        {
            var sourcePath = Path.Combine(installFolder, folderName);
            if (!Directory.Exists(sourcePath)) return;

            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            try
            {
                string destinationPath = Path.Combine(tempFolder, folderName);
                var sourceDirectory = new DirectoryInfo(sourcePath);
                var destinationDirectory = new DirectoryInfo(destinationPath);

                // The folder is copied under the same name inside the temp folder, through the
                // CopyTo extension method.
                sourceDirectory.CopyTo(destinationDirectory);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[{nameof(SaveFolderToTempFolder)}] {e.ToString()}");
            }
        }
    }
}
