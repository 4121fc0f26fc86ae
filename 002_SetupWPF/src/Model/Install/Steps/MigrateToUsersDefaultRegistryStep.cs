using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Older setups kept the install data under HKCU only; copies it to HKEY_USERS\.DEFAULT, where this setup reads it,
    /// when nothing is there yet.
    /// </summary>
    public class MigrateToUsersDefaultRegistryStep : IProcessStep
    {
        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                using (var usersDefaultKey = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey))
                {
                    if (usersDefaultKey?.GetValue(Resources.RegistryInstalledVersionKey) != null)
                    {
                        return;
                    }
                }

                using (var currentUserKey = Registry.CurrentUser.OpenSubKey(Resources.RegistryInstallKey))
                {
                    if (currentUserKey?.GetValue(Resources.RegistryInstalledVersionKey) == null)
                    {
                        return;
                    }

                    Logger.Log($"{GetType().Name}: copy HKCU\\{Resources.RegistryInstallKey} to HKU\\{Resources.RegistryUsersDefaultKey}");

                    using (var usersDefaultKey = Registry.Users.CreateSubKey(Resources.RegistryUsersDefaultKey))
                    {
                        foreach (var name in currentUserKey.GetValueNames())
                        {
                            usersDefaultKey.SetValue(name,
                                currentUserKey.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames),
                                currentUserKey.GetValueKind(name));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[MigrateToUsersDefaultRegistryStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
