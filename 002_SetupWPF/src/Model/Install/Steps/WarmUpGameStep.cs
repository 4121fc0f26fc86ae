using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.IO;
using System.Linq;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Reads the freshly installed version folder once so its files sit in the OS file cache (and are scanned by the
    /// antivirus) before the first launch; reports progress 0-100 by bytes read.
    /// </summary>
    public class WarmUpGameStep : IProcessStep
    {
        private const int BufferSize = 1024 * 1024;

        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public WarmUpGameStep(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var versionDirectory = Path.Combine(_destination, App.Get<AppVersionManager>().RelevantBundle.ToString());
                Logger.Log($"{GetType().Name}: {versionDirectory}");

                OnProgress?.Invoke(0);
                if (Directory.Exists(versionDirectory))
                {
                    WarmUp(new DirectoryInfo(versionDirectory));
                }
                OnProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[WarmUpGameStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void WarmUp(DirectoryInfo directory)
        {
            var files = directory.GetFiles("*", SearchOption.AllDirectories);
            var totalBytes = files.Sum(x => x.Length);
            long doneBytes = 0;
            var lastProgress = 0;
            var buffer = new byte[BufferSize];

            foreach (var file in files)
            {
                try
                {
                    using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        while (stream.Read(buffer, 0, buffer.Length) > 0)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                    // A file held by someone else only stays cold
                    Logger.LogWarn($"[WarmUpGameStep] {file.FullName}: {e.Message}");
                }

                doneBytes += file.Length;
                var progress = totalBytes == 0 ? 100 : (int)(doneBytes * 100 / totalBytes);
                if (progress != lastProgress)
                {
                    lastProgress = progress;
                    OnProgress?.Invoke(progress);
                }
            }
        }
    }
}
