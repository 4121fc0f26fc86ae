using System;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Validation
{
    /// <summary>
    /// Fails when any version of the application is installed.
    /// </summary>
    public class AnyVersionInstalledValidator : ILaunchValidator
    {
        private Action<string> _onError;

        public bool Validate()
        {
            if (!App.Get<AppVersionManager>().IsAnyVersionInstalled())
            {
                return true;
            }

            _onError?.Invoke(Localizer.Localize(LocalizationKeys.same_version_installed));
            return false;
        }

        public void OnError(Action<string> callback)
        {
            _onError = callback;
        }
    }
}
