using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Update
{
    /// <summary>
    /// A partial bundle lists the files it drops in <see cref="MarkerFileName"/> at its root: a text file, one path per
    /// line, relative to the install folder (e.g. app\lib\old.dll). After unpacking, those files (or folders) and the
    /// list itself are removed.
    /// </summary>
    public class RemoveFilesMarkedAsDeleted : IProcessStep
    {
        public const string MarkerFileName = "deleted-files.txt";

        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RemoveFilesMarkedAsDeleted(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var destination = Path.GetFullPath(_destination);
                var markerPath = Path.Combine(destination, MarkerFileName);

                if (!File.Exists(markerPath))
                {
                    return;
                }

                foreach (var line in File.ReadAllLines(markerPath))
                {
                    var relativePath = line.Trim().Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
                    if (relativePath.Length == 0)
                    {
                        continue;
                    }

                    Remove(Path.Combine(destination, relativePath));
                }

                File.Delete(markerPath);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RemoveFilesMarkedAsDeleted - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError().With(ExceptionSource.BackgroundUpdate));
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void Remove(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                // A leftover file does not break the update
                Logger.LogError($"[RemoveFilesMarkedAsDeleted] {path}: {e.Message}");
            }
        }
    }
}
