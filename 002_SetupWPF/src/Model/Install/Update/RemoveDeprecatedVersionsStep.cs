using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Update
{
    /// <summary>
    /// Deletes the version folders beyond the newest AppVersionManager.MaxAvailableVersions.
    /// </summary>
    public class RemoveDeprecatedVersionsStep : IProcessStep
    {
        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RemoveDeprecatedVersionsStep(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var deprecated = App.Get<AppVersionManager>().GetDeprecatedVersionDirectories(_destination);
                if (deprecated == null)
                {
                    return;
                }

                foreach (var directory in deprecated)
                {
                    try
                    {
                        Logger.Log($"{GetType().Name}: delete {directory}");
                        Directory.Delete(directory, true);
                    }
                    catch (Exception e)
                    {
                        // Files may still be in use; the next update tries again
                        Logger.LogError($"[RemoveDeprecatedVersionsStep] {directory}: {e.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RemoveDeprecatedVersionsStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
