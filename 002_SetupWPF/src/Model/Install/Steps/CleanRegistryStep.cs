using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Drops stale "Programs and Features" registrations of this product: Burn bundle entries whose cached bundle is gone
    /// (Burn fails on such related bundles, and Windows cannot uninstall them). Install data in the registry is left alone.
    /// </summary>
    public class CleanRegistryStep : IProcessStep
    {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string BundleCachePathValue = "BundleCachePath";
        private const string DisplayNameValue = "DisplayName";

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Clean(RegistryHive.CurrentUser, RegistryView.Default);
                Clean(RegistryHive.LocalMachine, RegistryView.Registry64);
                Clean(RegistryHive.LocalMachine, RegistryView.Registry32);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[CleanRegistryStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void Clean(RegistryHive hive, RegistryView view)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var uninstallKey = baseKey.OpenSubKey(UninstallKey, true))
            {
                if (uninstallKey == null)
                {
                    return;
                }

                foreach (var name in uninstallKey.GetSubKeyNames())
                {
                    if (!IsStale(uninstallKey, name))
                    {
                        continue;
                    }

                    Logger.Log($"CleanRegistryStep: remove {hive}\\{UninstallKey}\\{name}");
                    uninstallKey.DeleteSubKeyTree(name, false);
                }
            }
        }

        private static bool IsStale(RegistryKey uninstallKey, string name)
        {
            using (var entry = uninstallKey.OpenSubKey(name))
            {
                if (entry == null)
                {
                    return false;
                }

                var displayName = entry.GetValue(DisplayNameValue) as string;
                if (!string.Equals(displayName, Resources.ProductName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // Only Burn registrations carry the cache path
                var cachePath = entry.GetValue(BundleCachePathValue) as string;
                return cachePath != null && !File.Exists(cachePath);
            }
        }
    }
}
