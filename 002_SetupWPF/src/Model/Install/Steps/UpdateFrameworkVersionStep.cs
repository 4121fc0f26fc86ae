/*
 * Checks the installed .NET Framework 4.x release number and, when it is missing or below the
 * threshold in ShouldInstalNewVersion, downloads the framework installer and runs it silently.
 * Execute reads Release from the 32-bit registry view and either raises Finish at once or calls
 * InstallFrameworkUpdate. That method prepares the download folder and starts TryDownload without
 * awaiting it. TryDownload retries the download, starts the installer and raises Finish when its
 * process exits. Errors after the check raise OnError, while errors during the check raise Finish.
 */
using DownloadFiles;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using System;
using System.IO;
using System.Threading.Tasks;

namespace SetupWPF.Model.Install.Steps
{
    public class UpdateFrameworkVersionStep : IProcessStep
    {
        /// <summary>
        /// Release under this HKLM key is the DWORD that ShouldInstalNewVersion grades.
        /// </summary>
        private const string FrameworkRegistryKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

        private const string FrameworkUpdateUrl =
            "https://cdn.example/browser/content/app/vc/ndp461.exe";

        private const int DownloadAttempts = 5;

        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;

        private readonly TimeSpan _timeout = TimeSpan.FromSeconds(60);
        private readonly string _tempPath;
        private readonly FileSystemAccessManager _aclManager;

        /// <summary>
        /// tempPath is the installer's full file path; its parent directory is created if needed.
        /// </summary>
        public UpdateFrameworkVersionStep(string tempPath)
        {
            _aclManager = App.Get<FileSystemAccessManager>();
            _tempPath = tempPath;
        }

        public void Execute()
        {
            Logger.Log("UpdateFrameworkVersionStep");
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                    .OpenSubKey(FrameworkRegistryKey))
                {
                    var releaseKey = ndpKey?.GetValue("Release");
                    // A missing key or value also triggers installation. The (int) unboxing throws
                    // if Release is not a DWORD, and the catch below turns that into Finish
                    // without installing.
                    if (releaseKey == null || ShouldInstalNewVersion((int)releaseKey))
                    {
                        InstallFrameworkUpdate();
                    }
                    else
                    {
                        Finish?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("Error: " + e.Message);
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void InstallFrameworkUpdate()
        {
            try
            {
                Logger.Log($"{GetType().Name}, downloadLink: {FrameworkUpdateUrl}, filePath: {_tempPath}");

                var directoryPath = Path.GetDirectoryName(_tempPath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                _aclManager.GrantAcl(directoryPath);
            }
            catch (Exception)
            {
                // A preparation failure raises OnError without logging the exception and without
                // raising Finish.
                OnError?.Invoke(this, EventArgs.Empty);
                return;
            }
            // The task is discarded: Execute returns once TryDownload reaches its first await, and
            // a fault inside it goes unobserved.
            _ = TryDownload();
        }

        private async Task TryDownload()
        {
            // Up to 5 tries with a 5000 ms wait after every failure, the fifth included, so about
            // 25 seconds of waiting pass before OnError.
            var attempts = DownloadAttempts;
            do
            {
                Logger.Log($"Start Download. attemp:{DownloadAttempts - attempts + 1} of {DownloadAttempts}");
                if (await Download())
                {
                    var installerProcess = new System.Diagnostics.Process
                    {
                        StartInfo =
                        {
                            FileName = _tempPath,
                            Arguments = "/q /norestart",
                            WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                        },
                        EnableRaisingEvents = true
                    };
                    // Exited fires because EnableRaisingEvents is set above. Finish is raised for
                    // any exit code, which is only logged.
                    installerProcess.Exited += (sender, args) =>
                    {
                        if (sender is System.Diagnostics.Process process)
                        {
                            Logger.Log($"Installation completed with Code: {process.ExitCode}");
                        }

                        Finish?.Invoke(this, EventArgs.Empty);
                    };
                    try
                    {
                        // A start failure raises OnError; either way the method returns and the
                        // download is not retried.
                        SignatureVerifier.StartSignedByMicrosoft(installerProcess);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("Error: " + e.Message);
                        OnError?.Invoke(this, EventArgs.Empty);
                    }
                    return;
                }

                attempts--;
                await Task.Delay(5000);
            } while (attempts > 0);

            // Every attempt failed: the framework stays outdated.
            Logger.LogError($"{GetType().Name}: {FrameworkUpdateUrl} was not downloaded");
            OnError?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Downloads FrameworkUpdateUrl to _tempPath with the 60-second timeout and returns the
        /// client's success flag, forwarding progress through OnProgress.
        /// </summary>
        private async Task<bool> Download()
        {
            return await new DownloadWebClient(new Uri(FrameworkUpdateUrl), _tempPath, _timeout)
                .OnProgressChanged((s, e) => { OnProgress?.Invoke(e.ProgressPercentage); })
                .OnLog(msg => { Logger.Log(msg); })
                .DownloadFileAsync();
        }

        /// <summary>
        /// Returns false from 394254 up, which the log labels 4.6.1, and true below it. Thresholds
        /// are checked from highest down, so the first match wins: 461814 logs 4.7.2 and returns
        /// false, 393295 logs 4.6 and returns true, and 0 falls through to the last branch.
        /// </summary>
        private static bool ShouldInstalNewVersion(int releaseKey)
        {
            Logger.Log($"Current framework release number is {releaseKey}");
            if (releaseKey >= 528040)
            {
                Logger.Log("Current version is 4.8");
                return false;
            }

            if (releaseKey >= 461808)
            {
                Logger.Log("Current version is 4.7.2");
                return false;
            }

            if (releaseKey >= 461308)
            {
                Logger.Log("Current version is 4.7.1");
                return false;
            }

            if (releaseKey >= 460798)
            {
                Logger.Log("Current version is 4.7");
                return false;
            }

            if (releaseKey >= 394802)
            {
                Logger.Log("Current version is 4.6.2");
                return false;
            }

            if (releaseKey >= 394254)
            {
                Logger.Log("Current version is 4.6.1");
                return false;
            }

            if (releaseKey >= 393295)
            {
                Logger.Log("Current version is 4.6");
                return true;
            }

            if (releaseKey >= 379893)
            {
                Logger.Log("Current version is 4.5.2");
                return true;
            }

            if (releaseKey >= 378675)
            {
                Logger.Log("Current version is 4.5.1");
                return true;
            }

            if (releaseKey >= 378389)
            {
                Logger.Log("Current version is 4.5");
                return true;
            }

            Logger.Log("Current version is  less then 4.5");
            return true;
        }
    }
}
