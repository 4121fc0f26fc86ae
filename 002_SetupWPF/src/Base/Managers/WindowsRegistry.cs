using System;
using Microsoft.Win32;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Localization;
using SetupWPF.Model.SystemInfo;
using SetupWPF.Properties;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// Install data and flags kept under HKEY_USERS\.DEFAULT (written by SaveInstallSettingsRegistryStep).
    /// </summary>
    public class WindowsRegistry
    {
        /// <summary>
        /// Read on every access, so changes made during the install are seen; never null.
        /// </summary>
        public RegistryData InstallData
        {
            get
            {
                var data = new RegistryData();
                try
                {
                    using (var key = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey))
                    {
                        if (key == null)
                        {
                            return data;
                        }

                        data.InstalledFolder = key.GetValue(Resources.RegistryInstallFolderKey)?.ToString();
                        data.Version = key.GetValue(Resources.RegistryInstalledVersionKey)?.ToString();
                        data.BuildVersion = key.GetValue(Resources.RegistryInstalledBuildVersionKey)?.ToString();

                        if (int.TryParse(key.GetValue(Resources.RegistryLanguageKey)?.ToString(), out var language)
                            && Enum.IsDefined(typeof(Language), language))
                        {
                            data.Language = (Language)language;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError($"[WindowsRegistry - InstallData] {e}");
                }

                return data;
            }
        }

        /// <summary>
        /// Forgets the install data (language, folder, versions) in both the HKU key and its HKCU copy.
        /// </summary>
        public void CleanRegistry()
        {
            Logger.Log("[WindowsRegistry] Clean install data");
            DeleteInstallValues(Registry.Users, Resources.RegistryUsersDefaultKey);
            DeleteInstallValues(Registry.CurrentUser, Resources.RegistryInstallKey);
        }

        public bool HasStoreFlag() => HasFlag(Resources.RegistryStoreFlag);

        public void MarkAsStore() => SetFlag(Resources.RegistryStoreFlag);

        public void RemoveStoreMark() => RemoveFlag(Resources.RegistryStoreFlag);

        public bool IsMigratedBraredexPlay() => HasFlag(Resources.BraredexPlayRegistryFlag);

        public void MarkAsMigratedBraredexPlay() => SetFlag(Resources.BraredexPlayRegistryFlag);

        private static void DeleteInstallValues(RegistryKey root, string path)
        {
            try
            {
                using (var key = root.OpenSubKey(path, true))
                {
                    if (key == null)
                    {
                        return;
                    }

                    key.DeleteValue(Resources.RegistryLanguageKey, false);
                    key.DeleteValue(Resources.RegistryInstallFolderKey, false);
                    key.DeleteValue(Resources.RegistryInstalledVersionKey, false);
                    key.DeleteValue(Resources.RegistryInstalledBuildVersionKey, false);
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[WindowsRegistry - CleanRegistry] {e}");
            }
        }

        private static bool HasFlag(string name)
        {
            try
            {
                using (var key = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey))
                {
                    return key?.GetValue(name) != null;
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[WindowsRegistry - HasFlag] {name}: {e}");
                return false;
            }
        }

        private static void SetFlag(string name)
        {
            try
            {
                using (var key = Registry.Users.CreateSubKey(Resources.RegistryUsersDefaultKey))
                {
                    key?.SetValue(name, 1, RegistryValueKind.DWord);
                }

                Logger.Log($"[WindowsRegistry] Set flag {name}");
            }
            catch (Exception e)
            {
                Logger.LogError($"[WindowsRegistry - SetFlag] {name}: {e}");
            }
        }

        private static void RemoveFlag(string name)
        {
            try
            {
                using (var key = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey, true))
                {
                    key?.DeleteValue(name, false);
                }

                Logger.Log($"[WindowsRegistry] Removed flag {name}");
            }
            catch (Exception e)
            {
                Logger.LogError($"[WindowsRegistry - RemoveFlag] {name}: {e}");
            }
        }
    }
}
