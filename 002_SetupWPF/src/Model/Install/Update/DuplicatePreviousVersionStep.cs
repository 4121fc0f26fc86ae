using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Update
{
    /// <summary>
    /// Partial update: copies the highest installed version folder to the bundle's content folder, so the partial bundle
    /// unpacks over a full copy (then RemoveFilesMarkedAsDeleted and RenameToVersionDirectoryStep finish it).
    /// </summary>
    public class DuplicatePreviousVersionStep : IProcessStep
    {
        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public DuplicatePreviousVersionStep(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var previous = App.Get<AppVersionManager>().GetHighestVersionDirectory(_destination);
                if (previous == null)
                {
                    throw new DirectoryNotFoundException($"No installed version to update in {_destination}");
                }

                var target = Path.Combine(_destination, RenameToVersionDirectoryStep.BundleContentFolder);
                Logger.Log($"{GetType().Name}: {previous} -> {target}");

                if (Directory.Exists(target))
                {
                    Directory.Delete(target, true);
                }

                new DirectoryInfo(previous).CopyTo(new DirectoryInfo(target));
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[DuplicatePreviousVersionStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError().With(ExceptionSource.BackgroundUpdate));
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
