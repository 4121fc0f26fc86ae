/*
 * Relocates the standalone apps folder out of an install folder into the system temp directory as
 * one uninstall step, raising Start, Finish and OnError. The constructor fixes the root once:
 * unless the install is migrated, the old executable file name resource is appended as a
 * subfolder. Execute quietly does nothing when the source is missing or empty, or when
 * SystemVolumesManager reports it cannot be copied. Otherwise it moves the folder within one drive
 * root or copies it across roots, then deletes the source. Finish is raised in every case, after
 * OnError when an exception occurs.
 */
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Steps;
using SetupWPF.Model.SystemInfo;
using SetupWPF.Properties;
using System;
using System.IO;
using System.Linq;

namespace SetupWPF.Model.UnInstall.Steps
{
    public class BackupContentStep : IProcessStep
    {
        private readonly string _installFolder;
        public event EventHandler Start;
        public event EventHandler Finish;
        public event System.EventHandler OnError;
        public event Action<double> OnProgress;
        /// <summary>
        /// A null or empty installFolder is kept as given, even when the install is not migrated.
        /// </summary>
        public BackupContentStep(string installFolder,bool isMigratedBraredexPlay)
        {
            _installFolder = installFolder;
            if (!isMigratedBraredexPlay && !string.IsNullOrEmpty(installFolder))
            {
                _installFolder = Path.Combine(_installFolder, Resources.OldExecutableFileName);
            }
        }
        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Logger.LogError("FilePath "+_installFolder);
                var soruceDirectory = Path.Combine(_installFolder, Resources.StandAloneAppsFolder);
                var targetDirectory = Path.Combine(Path.GetTempPath(), Resources.StandAloneAppsFolder);

                var systemVolumesManager = App.Get<SystemVolumesManager>();
                // Returning here still runs the finally block, so Finish fires without OnError.
                if (!Directory.Exists(soruceDirectory) || !Directory.EnumerateFileSystemEntries(soruceDirectory).Any() || !systemVolumesManager.IsAbleToCopy(soruceDirectory, targetDirectory))
                {
                    return;
                }

                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                var sourceDir = new DirectoryInfo(soruceDirectory);
                var targetDir = new DirectoryInfo(targetDirectory);

                // Roots are compared as DirectoryInfo objects; a different root takes the
                // recursive CopyTo extension instead of a move.
                if (sourceDir.Root == targetDir.Root) Directory.Move(sourceDir.FullName, targetDir.FullName);
                else sourceDir.CopyTo(targetDir);

                Directory.Delete(soruceDirectory, true);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[BackupContentStep - Execute] {e}");
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
