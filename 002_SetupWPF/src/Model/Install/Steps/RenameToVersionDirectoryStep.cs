using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// The bundle holds the launcher files at its root and the versioned content in <see cref="BundleContentFolder"/>;
    /// after unpacking, that folder is renamed to the bundle's "{Version}-{BuildVersion}" (AppVersionInfoDto.ToString()).
    /// </summary>
    public class RenameToVersionDirectoryStep : IProcessStep
    {
        /// <summary>
        /// Folder of the bundle that holds the versioned content (service, app files).
        /// </summary>
        public const string BundleContentFolder = "app";

        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RenameToVersionDirectoryStep(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var source = Path.Combine(_destination, BundleContentFolder);
                var target = Path.Combine(_destination, App.Get<AppVersionManager>().RelevantBundle.ToString());

                Logger.Log($"{GetType().Name}: {source} -> {target}");

                if (!Directory.Exists(source))
                {
                    if (Directory.Exists(target))
                    {
                        Logger.Log($"{GetType().Name}: nothing unpacked, {target} exists");
                        return;
                    }

                    throw new DirectoryNotFoundException($"Unpacked bundle content not found: {source}");
                }

                if (Directory.Exists(target))
                {
                    Directory.Delete(target, true);
                }

                Directory.Move(source, target);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RenameToVersionDirectoryStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
