/*
 * Records install settings in the registry: the language, install folder, version and build
 * version, and also the raw payload when the app was launched to install. Execute writes these
 * under Registry.Users at a key path taken from resources. DuplicateForContinuityOldVersions then
 * writes the same values, plus a UTC migration timestamp, under a key in the current user's hive.
 * Exceptions in the first write raise OnError, while failures in the duplicate are swallowed.
 * Finish is always raised.
 */
using System;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;
using SetupWPF.Engine;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;

namespace SetupWPF.Model.Install.Steps
{
    public class SaveInstallSettingsRegistryStep : IProcessStep
    {
        private readonly string _installFolder;
        private readonly AppLaunchType _launchType;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public SaveInstallSettingsRegistryStep(string installFolder)
        {
            _installFolder = installFolder;
            // The launch type is read once, at construction, and later decides whether the payload
            // is written.
            _launchType = App.Get<CommandLineArgs>().GetLaunchType();
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, so repeated
                // installs overwrite the earlier values.
                var installRegKey = Registry.Users.CreateSubKey(Resources.RegistryUsersDefaultKey);

                if (installRegKey != null)
                {
                    // The language is stored as the integer value of the enum.
                    installRegKey.SetValue(Resources.RegistryLanguageKey, (int)Localizer.Language);
                    installRegKey.SetValue(Resources.RegistryInstallFolderKey, _installFolder);
                    installRegKey.SetValue(Resources.RegistryInstalledVersionKey, ResourcesConfig.GetVersion());
                    installRegKey.SetValue(Resources.RegistryInstalledBuildVersionKey, ResourcesConfig.GetBuildVersion());

                    // The payload is written only for the Install launch type; other launch types
                    // leave any stored payload value as it is.
                    if (_launchType == AppLaunchType.Install)
                    {
                        installRegKey.SetValue(Resources.RegistryPayloadKey, Payload.RawPayload());
                    }

                    installRegKey.Close();
                }

                // The duplicate is written only when the first block did not throw.
                DuplicateForContinuityOldVersions();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Duplicate registry key storage for the continuity of launchers of earlier versions
        /// </summary>
        public void DuplicateForContinuityOldVersions()
        {
            try
            {
                var installRegKey = Registry.CurrentUser.CreateSubKey(Resources.RegistryInstallKey);
                if (installRegKey != null)
                {
                    installRegKey.SetValue(Resources.RegistryLanguageKey, (int)Localizer.Language);
                    installRegKey.SetValue(Resources.RegistryInstallFolderKey, _installFolder);
                    installRegKey.SetValue(Resources.RegistryInstalledVersionKey, ResourcesConfig.GetVersion());
                    installRegKey.SetValue(Resources.RegistryInstalledBuildVersionKey, ResourcesConfig.GetBuildVersion());
                    // The migration time is stored as text in UTC.
                    installRegKey.SetValue(Resources.RegistryMigratedKey, DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
                    installRegKey.Close();
                }
            }
            catch
            {
            }
        }
    }
}
