/*
 * Shows the antivirus questionnaire step page, which slides and fades in from the bottom over 0.4
 * seconds and gets a fresh view model from each Build call. When a text box gains focus, its
 * localized default comment is cleared so the user can type.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.Model.Localization;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SetupWPF.View
{
    public partial class AntivirusQuestionaryStepPortrait : BasePage
    {
        public AntivirusQuestionaryStepPortrait()
        {
            AnimationSeconds = 0.4f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new AntivirusQuestionaryStepViewModel();
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as TextBox;
            var defaultComment = Localizer.Localize(LocalizationKeys.antivirusQuestionaryComment);

            // Equal length plus Contains means the text is exactly the default comment, so any
            // edited text stays.
            if (textbox != null && textbox.Text.Length == defaultComment.Length && textbox.Text.Contains(defaultComment))
            {
                textbox.Clear();
            }
        }
    }
}
