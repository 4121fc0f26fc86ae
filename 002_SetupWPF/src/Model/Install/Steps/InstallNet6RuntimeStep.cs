/*
 * Makes sure the .NET 6 desktop runtime is present at exactly the required version, and installs
 * it silently when it is not. Execute checks the 64-bit registry view and then the 32-bit one. If
 * neither passes, it hands InstallNet6 to the thread pool and returns at once, so the outcome
 * arrives later through events. InstallNet6 prepares the download folder, TryDownloadAndInstall
 * retries the download, and RunInstaller raises Finish when the installer process exits.
 * Preparation, download and start failures raise OnError, while an exception during the check
 * raises Finish instead.
 */
using DownloadFiles;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SetupWPF.Model.Install.Steps
{
    public class InstallNet6RuntimeStep : IProcessStep
    {
        private readonly Version _requiredVersion = new Version(6, 0, 10);
        private readonly TimeSpan _timeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Shared-host keys under HKLM, one per architecture; CheckInstalled reads their Version
        /// and Path values.
        /// </summary>
        private const string NetRegistryX64Key = @"SOFTWARE\dotnet\Setup\InstalledVersions\x64\sharedhost\";
        private const string NetRegistryX86Key = @"SOFTWARE\dotnet\Setup\InstalledVersions\x86\sharedhost\";

        private const string NetInstallX86 = @"https://cdn.example/browser/content/app/net/windowsdesktop-runtime-6.0.10-win-x86.exe";
        private const string NetInstallX64 = @"https://cdn.example/browser/content/app/net/windowsdesktop-runtime-6.0.10-win-x64.exe";

        private const int DownloadAttempts = 5;

        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;

        private readonly string _tempPath;
        private readonly FileSystemAccessManager _aclManager;

        /// <summary>
        /// tempPath is the full file path of the downloaded installer; InstallNet6 creates its
        /// directory and grants access to it.
        /// </summary>
        public InstallNet6RuntimeStep(string tempPath)
        {
            _aclManager = App.Get<FileSystemAccessManager>();
            _tempPath = tempPath;
        }

        public void Execute()
        {
            Logger.Log("InstallNet6RuntimeStep");
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                // Short-circuits: the 32-bit view is read only when the 64-bit view does not pass.
                if (CheckInstalled(true) || CheckInstalled(false))
                {
                    Logger.Log("Net6Runtime already installed");
                    Finish?.Invoke(this, EventArgs.Empty);
                    return;
                }
                // Fire-and-forget: Execute returns before the download starts, and an exception
                // escaping InstallNet6 faults the discarded task instead of reaching the catch
                // below.
                Task.Run(InstallNet6);
            }
            catch (Exception e)
            {
                Logger.LogError("Error: " + e.Message);
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Passes only if, in the given view, the Version value equals the required version, the
        /// Path value exists, and Path\shared\Microsoft.WindowsDesktop.App holds at least one
        /// subfolder whose name parses to the required version. Example: subfolders 6.0.5 and
        /// 6.0.10 pass, 6.0.5 and 7.0.0 fail, and an empty folder fails too, because All on an
        /// empty list is true.
        /// </summary>
        private bool CheckInstalled(bool is64Bit)
        {
            var registryView = is64Bit ? RegistryView.Registry64 : RegistryView.Registry32;
            var hostKey = is64Bit ? NetRegistryX64Key : NetRegistryX86Key;

            using (var subKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView).OpenSubKey(hostKey))
            {
                var version = subKey?.GetValue("Version");
                if (version == null)
                {
                    Logger.Log("Install NET6. key not found");
                    return false;
                }

                if (VersionIsOutdated(version.ToString()))
                {
                    Logger.Log($"Install NET6. found but outdated {version}");
                    return false;
                }

                var path = subKey.GetValue("Path");
                if (path == null)
                {
                    Logger.Log("Install NET6. missed path");
                    return false;
                }

                var desktopRuntimePath = Path.Combine(path.ToString(), "shared\\Microsoft.WindowsDesktop.App");
                Logger.Log("Install NET6. Check " + desktopRuntimePath + " for installed Desktop runtime");

                if (!Directory.Exists(desktopRuntimePath))
                {
                    Logger.Log("Install NET6. Microsoft.WindowsDesktop.App not exists");
                    return false;
                }

                var runtimes = Directory.GetDirectories(desktopRuntimePath).Select(Path.GetFileName).ToList();
                Logger.Log("Install NET6. " + string.Join(",", runtimes));

                if (runtimes.All(VersionIsOutdated))
                {
                    Logger.Log($"Install NET6. Microsoft.WindowsDesktop.App doesn't found or version is not {_requiredVersion}");
                    return false;
                }

                Logger.Log("Install NET6. Microsoft.WindowsDesktop.App found");
            }
            return true;
        }

        /// <summary>
        /// Treats any text that Version cannot parse as outdated, such as a single number or a
        /// suffix after the numbers.
        /// </summary>
        private bool VersionIsOutdated(string version)
        {
            try
            {
                return new Version(version) != _requiredVersion;
            }
            catch (Exception)
            {
                return true;
            }
        }

        private async Task InstallNet6()
        {
            // Chosen by the bitness of the operating system, not of this process.
            var net6DownloadLink = Environment.Is64BitOperatingSystem ? NetInstallX64 : NetInstallX86;

            try
            {
                Logger.Log($"{GetType().Name}, downloadLink: {net6DownloadLink}, filePath: {_tempPath}");

                var directoryPath = Path.GetDirectoryName(_tempPath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Any failure while creating the folder or granting access ends the step with
                // OnError and no Finish.
                _aclManager.GrantAcl(directoryPath);
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
                OnError?.Invoke(this, EventArgs.Empty);
                return;
            }
            await TryDownloadAndInstall(net6DownloadLink);
        }

        private async Task TryDownloadAndInstall(string url)
        {
            // Each failure decrements the count and waits 2000 ms before the loop test, so a wait
            // also follows the fifth failure: about 10 seconds of delay before OnError. The logged
            // number counts up, so 5 left gives attempt 1.
            var attempts = DownloadAttempts;
            do
            {
                Logger.Log($"Start Download. Attempt:{DownloadAttempts - attempts + 1} of {DownloadAttempts}");
                if (await Download(url))
                {
                    try
                    {
                        // If starting the installer throws, OnError is raised; either way the loop
                        // ends here and no further download is tried.
                        RunInstaller();
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("Error: " + e.Message);
                        OnError?.Invoke(this, EventArgs.Empty);
                    }
                    return;
                }

                attempts--;
                await Task.Delay(2000);
            } while (attempts > 0);

            // Every attempt failed: the runtime is not installed.
            Logger.LogError($"{GetType().Name}: {url} was not downloaded");
            OnError?.Invoke(this, EventArgs.Empty);
        }

        private void RunInstaller()
        {
            var installerProcess = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = _tempPath,
                    Arguments = "/install /quiet /norestart",
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    Verb = "runas"
                },
                EnableRaisingEvents = true
            };
            // Exited fires only because EnableRaisingEvents is set above. Finish is raised for any
            // exit code, which is only logged.
            installerProcess.Exited += (sender, args) =>
            {
                if (sender is System.Diagnostics.Process process)
                {
                    Logger.Log($"Installation (runas) completed with Code: {process.ExitCode}");
                }

                Finish?.Invoke(this, EventArgs.Empty);
            };
            // Exceptions from starting the process propagate to the catch in
            // TryDownloadAndInstall, which raises OnError.
            SignatureVerifier.StartSignedByMicrosoft(installerProcess);
        }

        private async Task<bool> Download(string url)
        {
            return await new DownloadWebClient(new Uri(url), _tempPath, _timeout)
                .OnProgressChanged((s, e) => { OnProgress?.Invoke(e.ProgressPercentage); })
                .OnLog(Logger.Log)
                .DownloadFileAsync();
        }
    }
}
