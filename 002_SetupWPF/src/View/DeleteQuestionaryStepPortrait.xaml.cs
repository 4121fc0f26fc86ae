/*
 * Feedback page that slides up from the bottom over 0.4 s and binds to a
 * DeleteQuestionaryStepViewModel made from the page context. Focusing the text box clears it when
 * it holds exactly the localized comment text, so the user starts typing into an empty box.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Localization;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for DeleteQuestionaryStepPortrait.xaml
    /// </summary>
    public partial class DeleteQuestionaryStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteQuestionaryStepPortrait"/> class.
        /// </summary>
        public DeleteQuestionaryStepPortrait()
        {
            AnimationSeconds = .4f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as TextBox;
            var defaultComment = Localizer.Localize(LocalizationKeys.comment);
            // Equal length plus Contains means an exact match, so a user's own comment that merely
            // includes the placeholder text is kept; a sender that is not a TextBox is skipped.
            if (textbox != null && textbox.Text.Length == defaultComment.Length && textbox.Text.Contains(defaultComment))
            {
                textbox.Clear();
            }
        }

        public override void Initialize()
        {
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new DeleteQuestionaryStepViewModel(pageContext);
        }
    }
}
