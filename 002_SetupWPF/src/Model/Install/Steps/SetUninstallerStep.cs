using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.Diagnostics;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Copies the running setup into the install folder as the uninstaller (a process with that name starts the
    /// uninstall, CommandLineArgs.GetLaunchType).
    /// </summary>
    public class SetUninstallerStep : IProcessStep
    {
        private readonly string _installFolder;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public SetUninstallerStep(string installFolder)
        {
            _installFolder = installFolder;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var setupPath = Process.GetCurrentProcess().MainModule.FileName;
                var uninstallerPath = Path.Combine(_installFolder, Resources.UninstallerName);

                Logger.Log($"{GetType().Name}: {setupPath} -> {uninstallerPath}");

                if (string.Equals(Path.GetFullPath(setupPath), Path.GetFullPath(uninstallerPath), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                Directory.CreateDirectory(_installFolder);
                File.Copy(setupPath, uninstallerPath, true);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[SetUninstallerStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
