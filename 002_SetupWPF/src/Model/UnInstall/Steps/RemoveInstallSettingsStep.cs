/*
 * Deletes two subkeys under HKEY_USERS, named by resources, as an uninstall step. DeleteSubKey
 * throws when a key is missing or has subkeys, so the first failure skips the second delete. Any
 * such failure raises OnError and is reported to ErrorTracker. Finish always fires.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Properties;
using System;
using Microsoft.Win32;
using SetupWPF.Model.Steps;

namespace SetupWPF.Model.UnInstall.Steps
{
    public class RemoveInstallSettingsStep : IProcessStep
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
                Registry.Users.DeleteSubKey(Resources.RegistryUsersDefaultKey);
                Registry.Users.DeleteSubKey(Resources.RegistryUsersDefaultBraredexPlayGamesKey);
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                App.Get<ErrorTracker>().Track(e.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
