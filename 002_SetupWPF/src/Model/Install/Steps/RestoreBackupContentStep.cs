using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;
using System.Linq;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Undoes BackupContentStep: brings the standalone apps folder back from %TEMP% into the install folder.
    /// </summary>
    public class RestoreBackupContentStep : IProcessStep
    {
        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RestoreBackupContentStep(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var sourceDirectory = Path.Combine(Path.GetTempPath(), Resources.StandAloneAppsFolder);
                var targetDirectory = Path.Combine(_destination, Resources.StandAloneAppsFolder);

                if (!Directory.Exists(sourceDirectory) || !Directory.EnumerateFileSystemEntries(sourceDirectory).Any())
                {
                    return;
                }

                Logger.Log($"{GetType().Name}: {sourceDirectory} -> {targetDirectory}");

                var sourceDir = new DirectoryInfo(sourceDirectory);
                var targetDir = new DirectoryInfo(targetDirectory);

                if (!targetDir.Exists && string.Equals(sourceDir.Root.FullName, targetDir.Root.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    Directory.CreateDirectory(_destination);
                    Directory.Move(sourceDir.FullName, targetDir.FullName);
                    return;
                }

                sourceDir.CopyTo(targetDir);
                Directory.Delete(sourceDirectory, true);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RestoreBackupContentStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
