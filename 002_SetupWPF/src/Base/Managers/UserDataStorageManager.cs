using System;
using System.IO;
using Newtonsoft.Json.Linq;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Properties;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// Reads the launcher's key-value storage (Resources.KeyValueStorageFileName, a JSON object) in the install folder,
    /// or in its old sub-folder for a non-migrated install (as BackupUserDataStorageToTempStep does).
    /// </summary>
    public class UserDataStorageManager
    {
        private const string LocaleKey = "locale";

        /// <summary>
        /// The language the user chose in the launcher; null when there is no install, storage or value.
        /// </summary>
        public string Locale => GetValue(LocaleKey);

        private static string GetValue(string name)
        {
            try
            {
                var path = GetStoragePath();
                if (path == null || !File.Exists(path))
                {
                    return null;
                }

                var storage = JObject.Parse(File.ReadAllText(path));
                var value = storage.GetValue(name, StringComparison.OrdinalIgnoreCase);
                if (value == null || value.Type == JTokenType.Null)
                {
                    return null;
                }

                var text = value.ToString();
                return string.IsNullOrEmpty(text) ? null : text;
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[UserDataStorageManager] {name}: {e.Message}");
                return null;
            }
        }

        private static string GetStoragePath()
        {
            var registry = App.Get<WindowsRegistry>();
            var installFolder = registry.InstallData.InstalledFolder;
            if (string.IsNullOrEmpty(installFolder))
            {
                return null;
            }

            if (!registry.IsMigratedBraredexPlay())
            {
                installFolder = Path.Combine(installFolder, Resources.OldExecutableFileName);
            }

            return Path.Combine(installFolder, Resources.KeyValueStorageFileName);
        }
    }
}
