/*
 * Installs and starts a background service shipped with the current bundle by running its
 * executable with install arguments. Execute builds the service path from the destination, the
 * relevant bundle version, and resource-defined folder and executable names. It goes no further
 * unless the process runs as administrator and that executable exists. A non-zero exit code is
 * logged and tracked but does not raise OnError; only an unexpected exception does. After the
 * install attempt, the user ACL is removed from the service folder. Finish is always raised from
 * the finally block.
 */
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.Diagnostics;
using System.IO;
using SetupWPF.Base.Managers;
using SetupWPF.Base.LoC;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Install.Steps
{
    public class InstallAndRunServiceStep : IProcessStep
    {
        private readonly string _destination;
        private FileSystemAccessManager _aclManager;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public InstallAndRunServiceStep(string destination)
        {
            _aclManager = App.Get<FileSystemAccessManager>();
            _destination = destination;
        }

        public void Execute()
        {
            try
            {
                Start?.Invoke(this, EventArgs.Empty);

                var version = App.Get<AppVersionManager>().RelevantBundle.ToString();
                var permissionManager = App.Get<WindowsPrincipalManager>();

                // For example, a destination of D:\Games and a bundle version of 1.2.3 give
                // D:\Games\1.2.3\<service folder>\<service executable>.
                var servicePath = Path.Combine(_destination, version, Properties.Resources.BraredexPlayClientServiceFolder, Properties.Resources.BraredexPlayClientServiceExecutable);
                var fileExists = File.Exists(servicePath);

                Logger.Log($"{GetType()}: check file exists {servicePath}, fileExists {fileExists}");
                Logger.Log($"{GetType()}: permissionManager.IsRunAsAdmin() {permissionManager.IsRunAsAdmin()}");

                // The early return still passes through the finally block, so Finish is raised
                // even when the step is skipped.
                if (!permissionManager.IsRunAsAdmin() || !fileExists) return;

                Logger.Log($"{GetType()}: try start {servicePath}");

                // WaitForExit blocks this thread until the service executable quits, so ExitCode
                // is valid afterwards; the using statement disposes the process object.
                using var installProcess = new Process();
                installProcess.StartInfo.FileName = servicePath;
                installProcess.StartInfo.Arguments = "install start --sudo";
                installProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                installProcess.Start();
                installProcess.WaitForExit();

                if (installProcess.ExitCode != 0)
                {
                    var errorMessage = string.Format("Error while try install service, exit code - {0}", installProcess.ExitCode);

                    Logger.Log(errorMessage);
                    App.Get<ErrorTracker>().Track(new Exception(errorMessage)
                        .AsError()
                        .With(ExceptionSource.ServiceError));
                }
                else
                {
                    Logger.Log("Service is installed");
                }

                // This runs whether or not the install succeeded. Its own catch only logs, so an
                // ACL failure never raises OnError.
                try
                {
                    var serviceFolder = Path.Combine(_destination, version, Properties.Resources.BraredexPlayClientServiceFolder);
                    _aclManager.RemoveUserAcl(serviceFolder);
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message);
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[InstallAndRunServiceStep] {e.ToString()}");
                OnError?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
