using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SetupWPF.Model.Steps;

namespace DownloadFiles
{
    public class DownloadWebClient
    {
        public readonly Uri Link;
        public readonly string FilePath;
        public readonly TimeSpan Timeout;
        private DownloadProgressChangedEventHandler _onProgress;
        private Action<string> _onLog;

        public DownloadWebClient(Uri link, string filePath, TimeSpan timeout)
        {
            Link = link;
            FilePath = filePath;
            Timeout = timeout;
        }

        public DownloadWebClient OnProgressChanged(DownloadProgressChangedEventHandler onProgress)
        {
            _onProgress = onProgress;
            return this;
        }

        public DownloadWebClient OnLog(Action<string> onLog)
        {
            _onLog = onLog;
            return this;
        }

        public async Task<bool> DownloadFileAsync()
        {
            if (string.IsNullOrEmpty(FilePath) || !Path.IsPathRooted(FilePath))
                return false;

            var dirName = Path.GetDirectoryName(FilePath);

            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);

            var temporaryFile = Path.Combine(dirName, $"{Path.GetFileNameWithoutExtension(FilePath)}-{DateTime.UtcNow.Ticks}.tmp");

            using (var client = new WebClient())
            {
                DateTime? lastReceived = null;
                client.Credentials = CredentialCache.DefaultNetworkCredentials;
                client.DownloadProgressChanged += (o, e) =>
                {
                    if (StepsQueue.IsAbort)
                    {
                        client.CancelAsync();
                        return;
                    }

                    _onProgress?.Invoke(o, e);
                    lastReceived = DateTime.Now;
                };

                var download = client.DownloadFileTaskAsync(Link, temporaryFile);

                while (!lastReceived.HasValue || ((DateTime.Now - lastReceived) < Timeout))
                {
                    await Task.WhenAny(Task.Delay(1000), download);

                    // smth happened and writing about it
                    if (download.IsCompleted || download.IsCanceled || download.Exception != null)
                        break;
                }

                var exception = download.Exception;
                var cancelled = !download.IsCompleted && exception == null;
                if (cancelled)
                {
                    client.CancelAsync();
                }

                if (cancelled || exception != null)
                {
                    var fails = 0;
                    while (true)
                    {
                        try
                        {
                            File.Delete(temporaryFile);
                            _onLog?.Invoke("Try remove temporary file:" + temporaryFile);
                            break;
                        }
                        catch
                        {
                            fails++;
                            if (fails >= 10)
                                break;

                            // wait unblock file
                            await Task.Delay(1000);
                        }
                    }
                }

                if (exception != null)
                {
                    _onLog?.Invoke($"Failed to download file: {exception.Message}");
                    return false;
                }

                if (cancelled)
                {
                    _onLog?.Invoke($"Failed to download file (timeout reached: {Timeout})");
                    return false;
                }
            }

            try
            {
                if (File.Exists(FilePath))
                    File.Delete(FilePath);
                File.Move(temporaryFile, FilePath);
            }
            catch (Exception)
            {
                return false;
            }

            _onLog?.Invoke($"Success downloaded to: {FilePath}");
            return true;
        }
    }
}
