using System;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Validation
{
    /// <summary>
    /// Fails when the store version is installed (store mark set) and this setup is not the store one:
    /// the store version must be converted to the standalone one first.
    /// </summary>
    public class StandaloneConvertationValidator : ILaunchValidator
    {
        private Action<string> _onError;

        public bool Validate()
        {
            if (!App.Get<WindowsRegistry>().HasStoreFlag() || App.Get<CommandLineArgs>().HasStoreSwitch())
            {
                return true;
            }

            _onError?.Invoke(Localizer.Localize(LocalizationKeys.convert_and_launch_message));
            return false;
        }

        public void OnError(Action<string> callback)
        {
            _onError = callback;
        }
    }
}
