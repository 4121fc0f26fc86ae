/*
 * Install step that asks Shortcut.UpdateDesktopCache to refresh the desktop icon cache. Any
 * exception is only logged, as its message and stack trace, and OnError and OnProgress are never
 * raised.
 */
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using System;

namespace SetupWPF.Model.Install.Steps
{
    public class ClearIconsCacheStep : IProcessStep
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
                Shortcut.UpdateDesktopCache();
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
                Logger.LogError(e.StackTrace);
            }
            finally
            {
                // Placed in finally so that Finish follows both success and a logged failure.
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
