using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    public class WindowsPrincipalManager
    {
        public bool IsRunAsAdmin()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[WindowsPrincipalManager - IsRunAsAdmin] {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Starts this setup again elevated (UAC) with the same arguments and ends this process.
        /// When elevation fails (e.g. the user declines) onMessage gets the reason and this process goes on.
        /// </summary>
        public void RunAsAdministrator(AppLaunchType launchType, Action<string> onMessage)
        {
            var fileName = GetSetupPath();
            var arguments = GetArguments();
            Logger.Log($"[WindowsPrincipalManager] Restart as administrator ({launchType}): {fileName} {arguments}");

            // the new process would exit on the mutex otherwise
            MutexHelper.Release();

            try
            {
                var processInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    WorkingDirectory = Environment.CurrentDirectory,
                    FileName = fileName,
                    Arguments = arguments,
                    Verb = "runas"
                };

                Process.Start(processInfo);
            }
            catch (Exception e)
            {
                Logger.LogError($"[WindowsPrincipalManager - RunAsAdministrator] {e.Message}");
                MutexHelper.WaitOne();
                onMessage?.Invoke(e.Message);
                return;
            }

            Environment.Exit(0);
        }

        public string GetWindowsBuiltInRoleInfo()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    var principal = new WindowsPrincipal(identity);
                    var info = new StringBuilder($"User: {identity.Name}");
                    foreach (WindowsBuiltInRole role in Enum.GetValues(typeof(WindowsBuiltInRole)))
                    {
                        try
                        {
                            info.Append($", {role}: {principal.IsInRole(role)}");
                        }
                        catch (Exception)
                        {
                            info.Append($", {role}: unknown");
                        }
                    }

                    return info.ToString();
                }
            }
            catch (Exception e)
            {
                return $"Windows built-in role info is not available: {e.Message}";
            }
        }

        /// <summary>
        /// The bundle the user started: Burn passes its path in -burn.clean.room= to the clean-room copy.
        /// </summary>
        public static string GetSetupPath()
        {
            var selfPath = App.Get<CommandLineArgs>().GetSelfPathFromArgsLine()?.Trim('"');
            if (!string.IsNullOrEmpty(selfPath) && File.Exists(selfPath))
            {
                return selfPath;
            }

            var filePath = Path.Combine(Environment.CurrentDirectory, Process.GetCurrentProcess().MainModule.ModuleName);
            return File.Exists(filePath) ? filePath : Process.GetCurrentProcess().MainModule.FileName;
        }

        /// <summary>
        /// This process's arguments without Burn's own (-burn.*), which Burn adds again.
        /// </summary>
        private static string GetArguments()
        {
            var args = Environment.GetCommandLineArgs()
                .Skip(1)
                .Where(x => !x.StartsWith("-burn.", StringComparison.OrdinalIgnoreCase)
                            && !x.StartsWith("/burn.", StringComparison.OrdinalIgnoreCase))
                .Select(Quote);

            return string.Join(" ", args);
        }

        private static string Quote(string arg)
        {
            if (!arg.Contains(" ") || arg.Contains("\""))
            {
                return arg;
            }

            // a trailing backslash would escape the closing quote
            return arg.EndsWith("\\") ? $"\"{arg}\\\"" : $"\"{arg}\"";
        }
    }
}
