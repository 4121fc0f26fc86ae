using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;

namespace SetupWPF.Model.UnInstall.Steps
{
    /// <summary>
    /// Undoes UpdateUriShcemeStep: removes the URI scheme keys from HKEY_CLASSES_ROOT.
    /// </summary>
    public class RemoveUriShcemeStep : IProcessStep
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
                Registry.ClassesRoot.DeleteSubKeyTree(Resources.UriShcemeCommandKey, false);
                Registry.ClassesRoot.DeleteSubKeyTree(Resources.UriShcemeProtocolKey, false);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RemoveUriShcemeStep - Execute] {e}");
                App.Get<ErrorTracker>().Track(e.AsError().With(ExceptionSource.Uninstall));
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
