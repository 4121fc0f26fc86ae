/*
 * Downloads one file from a URL to a local path and retries until a download succeeds or the
 * attempts run out. ExecuteAsync runs Execute on a new thread. Execute raises Start, makes sure
 * the target directory exists, and grants access to it. It then launches TryDownload without
 * awaiting it, so Execute returns before the download ends. The result is reported only through
 * events: Finish and IsDone on success, and OnError after a setup failure or after every attempt
 * has failed. Progress reported by the web client is forwarded through OnProgress.
 */
using Newtonsoft.Json;
using SetupWPF.Analytics;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace SetupWPF.Model.Install.Steps
{
    public class DownloadFilesStep : IProcessStepAsync
    {
        private readonly string _downloadLink;
        private readonly string _filePath;
        private readonly bool _isTrackerEventEnabled;

        private FileSystemAccessManager _aclManager;
        private DateTime _startTime;
        private DateTime _finishTime;
        private Stopwatch _stopwatch;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        /// <summary>
        /// With 50 attempts and a 5-second pause after each failure, a download that never succeeds
        /// waits 250 seconds in pauses alone, plus the time the attempts themselves take, before
        /// OnError is raised.
        /// </summary>
        public int DownloadAttempts => 50;
        public TimeSpan Timeout => TimeSpan.FromSeconds(60);

        public bool IsDone { get; set; }

        public DownloadFilesStep(string downloadLink, string filePath, bool isTrackerEventEnabled = false)
        {
            _aclManager = App.Get<FileSystemAccessManager>();

            _downloadLink = downloadLink;
            _filePath = filePath;
            _isTrackerEventEnabled = isTrackerEventEnabled;
        }

        public void ExecuteAsync()
        {
            var thread = new Thread(() => Execute());
            thread.Start();
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Logger.Log($"{GetType().Name}, downloadLink: {_downloadLink}, filePath: {_filePath}");

                string dir = Path.GetDirectoryName(_filePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                _aclManager.GrantAcl(dir);

            }
            catch (Exception e)
            {
                // Returning here skips the download entirely, and Finish is not raised on this
                // path.
                OnError?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The task is discarded, so exceptions thrown inside TryDownload are not observed by
            // Execute.
            _ = TryDownload();

        }

        private async Task TryDownload()
        {
            int attempts = DownloadAttempts;
            do
            {
                // The attempt number counts up from 1: with attempts at 50 the log reads 1 of 50,
                // and after one failure attempts is 49, which gives 2 of 50.
                Logger.Log(string.Format("start Download. attemp:{0} of {1}", DownloadAttempts - attempts + 1, DownloadAttempts));

                // The timestamps and the stopwatch are reset on each attempt, so SendEvent reports
                // timing for the successful attempt only.
                _startTime = DateTime.UtcNow;
                _stopwatch = new Stopwatch();
                _stopwatch.Start();
                var downloadResult = await Download();
                _stopwatch.Stop();
                _finishTime = DateTime.UtcNow;

                if (downloadResult)
                {
                    IsDone = true;
                    SendEvent();
                    Finish?.Invoke(this, EventArgs.Empty);
                    break;
                }
                attempts--;
                // The pause also runs after the last failed attempt, before the loop exits.
                await Task.Delay(5000);
            } while (attempts > 0);

            // IsDone stays false only when no attempt succeeded.
            if (!IsDone)
            {
                Logger.LogError($"{GetType().Name}: {_downloadLink} was not downloaded");
                OnError?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task<bool> Download()
        {
            return await new DownloadFiles.DownloadWebClient(new Uri(_downloadLink), _filePath, Timeout)
                .OnProgressChanged((s, e) => OnProgress?.Invoke(e.ProgressPercentage))
                .OnLog(msg => Logger.Log(msg))
                .DownloadFileAsync();
        }

        private void SendEvent()
        {
            // Sending happens only when it was enabled in the constructor. Any failure while
            // sending is swallowed, so analytics never change the download outcome.
            if (!_isTrackerEventEnabled) return;

            try
            {
                // d and f are the start and finish times in Unix milliseconds, and el is the
                // stopwatch duration of the same attempt.
                var sendData = new { d = ToUnixTimeMilliseconds(_startTime), f = ToUnixTimeMilliseconds(_finishTime), el = _stopwatch.ElapsedMilliseconds }.ToJson();
                App.Get<CollectorApi>().Send(EventName.DownloadFile, sendData);
            }
            catch (Exception ex)
            {
            }
        }

        private long ToUnixTimeMilliseconds(DateTime dateTime)
        {
            var dateTimeOffset = new DateTimeOffset(dateTime, DateTimeOffset.UtcNow.Offset);
            // Ticks divided by TicksPerMillisecond counts milliseconds from the start of the
            // calendar; subtracting the constant, which is the Unix epoch measured on that same
            // scale, gives Unix milliseconds.
            return dateTimeOffset.Ticks / TimeSpan.TicksPerMillisecond - 62_135_596_800_000;
        }

    }
}
