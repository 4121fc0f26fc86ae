using System;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Validation
{
    /// <summary>
    /// Fails when the server's bundle info names a relevant version newer than this installer.
    /// </summary>
    public class IsInstallerVersionUnsupportedValidator : ILaunchValidator
    {
        private Action<string> _onError;

        public bool Validate()
        {
            var versionManager = App.Get<AppVersionManager>();
            var relevantVersion = versionManager.RelevantBundle?.RelevantVersion;

            if (string.IsNullOrEmpty(relevantVersion) || !Version.TryParse(relevantVersion, out var relevant))
            {
                return true;
            }

            if (new Version(versionManager.Current) >= relevant)
            {
                return true;
            }

            Logger.Log($"Installer version {versionManager.Current} is unsupported, relevant version: {relevantVersion}");
            _onError?.Invoke(Localizer.Localize(LocalizationKeys.installer_version_is_outdated));
            return false;
        }

        public void OnError(Action<string> callback)
        {
            _onError = callback;
        }
    }
}
