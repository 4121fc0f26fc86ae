using System;
using SetupWPF.Base.LoC;
using SetupWPF.Base.UwpSocket.dto;

namespace SetupWPF.Base.UwpSocket
{
    /// <summary>
    /// Maps the progress of the silent install's steps into one overall percentage and sends it
    /// to the UWP app (-1 is kept for errors). Bands as on the install page: download 5-30, unzip 30-80.
    /// </summary>
    public class ProgressListener
    {
        private const double MinProgressValue = 5;
        private const double DownloadFinishProgress = 30;
        private const double UnzipFinishProgress = 80;

        private readonly object _sync = new object();
        private int _lastProgress = -1;

        public void SetProgress(double progress)
        {
            Send((int)progress);
        }

        public void SetDownloadProgress(double progress)
        {
            var value = progress * (DownloadFinishProgress - MinProgressValue) / 100 + MinProgressValue;
            Send((int)value);
        }

        public void SetUnzipProgress(double progress)
        {
            var value = progress * (UnzipFinishProgress - DownloadFinishProgress) / 100 + DownloadFinishProgress;
            Send((int)value);
        }

        private void Send(int progress)
        {
            // Never negative: -1 means an error to the UWP app.
            progress = Math.Max(0, Math.Min(100, progress));

            lock (_sync)
            {
                if (progress == _lastProgress)
                {
                    return;
                }

                _lastProgress = progress;
                App.Get<UwpSocketClient>()?.Send(UwpOperationType.SendProgress, new UwpProgressDto { Progress = progress });
            }
        }
    }
}
