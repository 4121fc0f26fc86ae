using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;

namespace SetupWPF.Model.UnInstall.Steps
{
    /// <summary>
    /// Removes the store-version mark (set at launch with -store, BootstrapperEngine).
    /// </summary>
    public class RemoveStoreStep : IProcessStep
    {
        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                App.Get<WindowsRegistry>().RemoveStoreMark();
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RemoveStoreStep - Execute] {e}");
                App.Get<ErrorTracker>().Track(e.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
