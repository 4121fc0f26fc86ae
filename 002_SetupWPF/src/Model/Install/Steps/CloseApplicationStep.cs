using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Closes the running launcher (tray menu, launcher, its helper processes) so its files can be replaced or removed.
    /// </summary>
    public class CloseApplicationStep : IProcessStep
    {
        private const int CloseTimeoutMs = 3000;
        private const int KillTimeoutMs = 5000;

        private readonly string _installFolder;
        private readonly bool _isMigratedBraredexPlay;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public CloseApplicationStep(string installFolder, bool isMigratedBraredexPlay)
        {
            _installFolder = installFolder;
            _isMigratedBraredexPlay = isMigratedBraredexPlay;

            if (!isMigratedBraredexPlay && !string.IsNullOrEmpty(installFolder))
            {
                _installFolder = Path.Combine(installFolder, Resources.OldExecutableFileName);
            }
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Logger.Log($"{GetType().Name}: installFolder {_installFolder}, isMigrated {_isMigratedBraredexPlay}");

                foreach (var processName in GetProcessNames())
                {
                    foreach (var process in Process.GetProcessesByName(processName))
                    {
                        Close(process);
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[CloseApplicationStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private IEnumerable<string> GetProcessNames()
        {
            // The tray menu first: it restarts the launcher otherwise.
            var names = new List<string>
            {
                Resources.TrayMenuWpf,
                Resources.ExecutableFileName,
                Resources.DependentProcessesGame,
                Resources.DependentProcessesWin,
                Resources.DependentProcessesWin10
            };

            if (!_isMigratedBraredexPlay)
            {
                names.Insert(0, Resources.OldTrayMenuWpf);
                names.Insert(1, Resources.OldExecutableFileName);
            }

            return names;
        }

        private static void Close(Process process)
        {
            try
            {
                if (process.Id == Process.GetCurrentProcess().Id)
                {
                    return;
                }

                Logger.Log($"Close process {process.ProcessName} ({process.Id})");

                if (process.CloseMainWindow() && process.WaitForExit(CloseTimeoutMs))
                {
                    return;
                }

                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(KillTimeoutMs);
                }
            }
            catch (Exception e)
            {
                // Already gone, or not ours to close
                Logger.LogWarn($"[CloseApplicationStep] {process.ProcessName}: {e.Message}");
            }
            finally
            {
                process.Dispose();
            }
        }
    }
}
