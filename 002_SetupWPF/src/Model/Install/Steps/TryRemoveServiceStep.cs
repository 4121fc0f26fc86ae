/*
 * Uninstalls an installed service, choosing the current or the old service name from the migration
 * flag. Execute looks the service up by name among the installed services and uninstalls it with
 * ServiceInstaller. If no service is found, or the lookup or uninstall throws, it falls back to
 * RemoveServiceUseCmd. That method finds the service executable on disk and passes it to
 * SCManager. Only the fallback raises OnError. Finish is always raised.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace SetupWPF.Model.Install.Steps
{
    public class TryRemoveServiceStep : IProcessStep
    {
        private readonly string _serviceDirectoryPath;
        private readonly bool _isMigratedBraredexPlay;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public TryRemoveServiceStep(string serviceDirectoryPath, bool isMigratedBraredexPlay)
        {
            _serviceDirectoryPath = serviceDirectoryPath;
            _isMigratedBraredexPlay = isMigratedBraredexPlay;

            // As in the backup step, a non-migrated path is narrowed to the old executable
            // subfolder, while a null or empty path is kept as it is.
            if (!_isMigratedBraredexPlay && !string.IsNullOrEmpty(serviceDirectoryPath))
            {
                _serviceDirectoryPath = Path.Combine(serviceDirectoryPath, Resources.OldExecutableFileName);
            }
        }

        public void Execute()
        {
            try
            {
                Start?.Invoke(this, EventArgs.Empty);

                ServiceController serviceController;
                if (_isMigratedBraredexPlay)
                {
                    serviceController = ServiceController
                        .GetServices()
                        .FirstOrDefault(s => s.ServiceName == Resources.BraredexPlayClientServiceName);
                }
                else
                {
                    serviceController = ServiceController
                        .GetServices()
                        .FirstOrDefault(s => s.ServiceName == Resources.OldBraredexPlayClientServiceName);
                }

                if (serviceController != null)
                {
                    var serviceInstaller = new ServiceInstaller();
                    // ServiceInstaller needs a Context before Uninstall runs, and a fresh
                    // InstallContext supplies one.
                    serviceInstaller.Context = new InstallContext();
                    serviceInstaller.ServiceName = serviceController.ServiceName;
                    serviceInstaller.Uninstall(null);
                }
                else
                {
                    Logger.LogWarn("There is no Service in ServiceController");
                    RemoveServiceUseCmd();
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[TryRemoveServiceStep - Execute] {e}");
                // The fallback also runs after an exception, so the on-disk route is still tried
                // when the service API fails.
                RemoveServiceUseCmd();
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RemoveServiceUseCmd()
        {
            try
            {
                Logger.Log("Try to stop service from process");

                // A missing directory means there is nothing on disk to remove; the method returns
                // without raising OnError.
                if (!Directory.Exists(_serviceDirectoryPath))
                {
                    Logger.Log("Service directory doesn't exist");
                    return;
                }

                var permissionManager = App.Get<WindowsPrincipalManager>();
                var appVersionManager = App.Get<AppVersionManager>();
                // The highest version directory can be null, for example when there are no version
                // subfolders; the paths below then leave out the version segment.
                var serviceFolderLatestVersion = appVersionManager.GetHighestVersionDirectory(_serviceDirectoryPath);
                var serviceExecutableName = _isMigratedBraredexPlay ? Resources.BraredexPlayClientServiceExecutable : Resources.OldBraredexPlayClientServiceExecutable;
                var serviceFolderName = _isMigratedBraredexPlay ? Resources.BraredexPlayClientServiceFolder : Resources.OldBraredexPlayClientServiceFolder;
                // The executable is first looked for directly inside the version folder: with
                // version 2.0 that is <dir>\2.0\<exe>.
                var servicePath = serviceFolderLatestVersion != null ? Path.Combine(_serviceDirectoryPath, serviceFolderLatestVersion, serviceExecutableName)
                    : Path.Combine(_serviceDirectoryPath, serviceExecutableName);

                if (!File.Exists(servicePath))
                {
                    // The second layout adds the service folder: <dir>\2.0\<service folder>\<exe>,
                    // or <dir>\<service folder>\<exe> when there is no version.
                    servicePath = serviceFolderLatestVersion != null ? Path.Combine(_serviceDirectoryPath, serviceFolderLatestVersion, serviceFolderName, serviceExecutableName)
                        : Path.Combine(_serviceDirectoryPath, serviceFolderName, serviceExecutableName);
                }

                // Removal needs both an existing executable and administrator rights; otherwise
                // the state is logged and nothing is attempted.
                if (!File.Exists(servicePath) || !permissionManager.IsRunAsAdmin())
                {
                    Logger.Log($"File exists = {File.Exists(servicePath)} and there are persmissins = {permissionManager.IsRunAsAdmin()}");
                    return;
                }

                App.Container.Get<SCManager>().TryRemove(servicePath);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[{nameof(RemoveServiceUseCmd)}] {e}");
                // The error is tracked with the ServiceError source, alongside the OnError event
                // and the log entry.
                App.Container.Get<ErrorTracker>().Track(e.AsError().With(ExceptionSource.ServiceError));
            }
        }
    }
}
