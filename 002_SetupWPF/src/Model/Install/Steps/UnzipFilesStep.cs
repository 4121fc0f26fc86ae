using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Unpacks the downloaded bundle (a zip archive) into the install folder, overwriting existing files.
    /// </summary>
    public class UnzipFilesStep : IProcessStep
    {
        private readonly string _zipFilePath;
        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public UnzipFilesStep(string zipFilePath, string destination)
        {
            _zipFilePath = zipFilePath;
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Logger.Log($"{GetType().Name}: {_zipFilePath} -> {_destination}");
                Unzip();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[UnzipFilesStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Unzip()
        {
            var destination = Path.GetFullPath(_destination);
            Directory.CreateDirectory(destination);

            using (var archive = ZipFile.OpenRead(_zipFilePath))
            {
                var totalBytes = archive.Entries.Sum(x => x.Length);
                long doneBytes = 0;
                var lastProgress = -1;

                OnProgress?.Invoke(0);

                foreach (var entry in archive.Entries)
                {
                    var relativePath = entry.FullName.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
                    var targetPath = Path.GetFullPath(Path.Combine(destination, relativePath));

                    if (relativePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        Directory.CreateDirectory(targetPath);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    entry.ExtractToFile(targetPath, true);

                    doneBytes += entry.Length;
                    var progress = totalBytes == 0 ? 100 : (int)(doneBytes * 100 / totalBytes);
                    if (progress != lastProgress)
                    {
                        lastProgress = progress;
                        OnProgress?.Invoke(progress);
                    }
                }

                if (lastProgress != 100)
                {
                    OnProgress?.Invoke(100);
                }
            }
        }
    }
}
