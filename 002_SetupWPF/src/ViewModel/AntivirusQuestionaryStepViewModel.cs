using SetupWPF.Base.Bindable;
using SetupWPF.Base.Command;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;

namespace SetupWPF.ViewModel
{
    /// <summary>
    /// Shown when unpacking failed: asks the user to let the setup past the antivirus and try
    /// again, which restarts the setup elevated. The close button cleans up (MainWindowViewModel).
    /// </summary>
    public class AntivirusQuestionaryStepViewModel : BindableBase
    {
        private string _titleText;
        private string _descriptionText;
        private string _commentText;
        private string _repeatButtonLbl;

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string DescriptionText
        {
            get => _descriptionText;
            set => SetProperty(ref _descriptionText, value);
        }

        /// <summary>
        /// Starts as the placeholder the page clears on focus.
        /// </summary>
        public string CommentText
        {
            get => _commentText;
            set => SetProperty(ref _commentText, value);
        }

        public string RepeatButtonLbl
        {
            get => _repeatButtonLbl;
            set => SetProperty(ref _repeatButtonLbl, value);
        }

        public Command OnRepeatClick { get; private set; }

        public AntivirusQuestionaryStepViewModel()
        {
            TitleText = Localizer.Localize(LocalizationKeys.antivirusQuestionaryTitle);
            DescriptionText = Localizer.Localize(LocalizationKeys.antivirusQuestionaryDescription);
            CommentText = Localizer.Localize(LocalizationKeys.antivirusQuestionaryComment);
            RepeatButtonLbl = Localizer.Localize(LocalizationKeys.try_again);

            OnRepeatClick = new Command(RepeatClick);
        }

        public void RepeatClick()
        {
            var launchType = App.Get<CommandLineArgs>().GetLaunchType();
            App.Get<WindowsPrincipalManager>().RunAsAdministrator(launchType,
                message => Logger.LogError($"[AntivirusQuestionaryStepViewModel] {message}"));
        }
    }
}
