using System;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Validation
{
    /// <summary>
    /// Fails when the installed version (with its build version) is newer than or the same as this one.
    /// </summary>
    public class NewerOrSameVersionInstalledValidator : ILaunchValidator
    {
        private Action<string> _onError;

        public bool Validate()
        {
            var versionManager = App.Get<AppVersionManager>();

            if (versionManager.IsNewerVersionInstalled(true))
            {
                _onError?.Invoke(Localizer.Localize(LocalizationKeys.newer_version_installed));
                return false;
            }

            if (versionManager.IsSameVersionInstalled(true))
            {
                _onError?.Invoke(Localizer.Localize(LocalizationKeys.same_version_installed));
                return false;
            }

            return true;
        }

        public void OnError(Action<string> callback)
        {
            _onError = callback;
        }
    }
}
