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
    /// Removes the current user's settings: the HKCU copy of the install data (SaveInstallSettingsRegistryStep) and the
    /// autorun value (AddToAutorunStep).
    /// </summary>
    public class RemoveUserSettingsStep : IProcessStep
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
                Registry.CurrentUser.DeleteSubKeyTree(Resources.RegistryInstallKey, false);

                using (var autoRunKey = Registry.CurrentUser.OpenSubKey(Resources.RegistryRunWithOsPath, true))
                {
                    autoRunKey?.DeleteValue(Resources.ProductName, false);
                }
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[RemoveUserSettingsStep - Execute] {e}");
                App.Get<ErrorTracker>().Track(e.AsError().With(ExceptionSource.Uninstall));
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
