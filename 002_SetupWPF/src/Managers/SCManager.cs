using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using SetupWPF.Base.Logging;

namespace SetupWPF.Managers
{
    /// <summary>
    /// Removes the launcher's Windows service through its own executable (it takes "install start", see
    /// InstallAndRunServiceStep) and, failing that, through the Service Control Manager (sc.exe).
    /// The service is named after its executable (e.g. BraredexPlayService.exe - BraredexPlayService).
    /// </summary>
    public class SCManager
    {
        private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(30);

        public void TryRemove(string serviceExePath)
        {
            var serviceName = Path.GetFileNameWithoutExtension(serviceExePath);
            Logger.Log($"[SCManager] Remove service {serviceName} ({serviceExePath})");

            Stop(serviceName);

            if (Run(serviceExePath, "uninstall") == 0 && !Exists(serviceName))
            {
                Logger.Log($"[SCManager] Service {serviceName} is removed");
                return;
            }

            var exitCode = Run(Path.Combine(Environment.SystemDirectory, "sc.exe"), $"delete \"{serviceName}\"");
            if (exitCode != 0 && Exists(serviceName))
            {
                throw new Exception($"Service {serviceName} was not removed, sc.exe exit code - {exitCode}");
            }

            Logger.Log($"[SCManager] Service {serviceName} is removed");
        }

        private static void Stop(string serviceName)
        {
            try
            {
                using (var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == serviceName))
                {
                    if (service == null || service.Status == ServiceControllerStatus.Stopped)
                    {
                        return;
                    }

                    if (service.Status != ServiceControllerStatus.StopPending)
                    {
                        service.Stop();
                    }

                    service.WaitForStatus(ServiceControllerStatus.Stopped, StopTimeout);
                }
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[SCManager] Stop {serviceName}: {e.Message}");
            }
        }

        private static bool Exists(string serviceName)
        {
            return ServiceController.GetServices().Any(s => s.ServiceName == serviceName);
        }

        private static int Run(string fileName, string arguments)
        {
            try
            {
                using (var process = new Process())
                {
                    process.StartInfo.FileName = fileName;
                    process.StartInfo.Arguments = arguments;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    process.WaitForExit();

                    Logger.Log($"[SCManager] {Path.GetFileName(fileName)} {arguments}: exit code {process.ExitCode}");
                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[SCManager] {fileName} {arguments}: {e.Message}");
                return -1;
            }
        }
    }
}
