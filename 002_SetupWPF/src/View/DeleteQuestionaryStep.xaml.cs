/*
 * Hosts the questionnaire shown when the game is removed. Like the antivirus questionnaire, it
 * slides in from the bottom and empties its comment box on focus only while the box still holds
 * the default comment.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.Model.Localization;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for DeleteQuestionaryStep.xaml
    /// </summary>
    public partial class DeleteQuestionaryStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public DeleteQuestionaryStep()
        {
            AnimationSeconds = 0.4f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }

        /// <summary>
        /// Remove comment text when focus is set to textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder is looked up with the general comment key, not the antivirus key, so
            // this page matches a different default text.
            var textbox = sender as TextBox;
            var defaultComment = Localizer.Localize(LocalizationKeys.comment);
            // The text is cleared only when it equals the placeholder in full. Text the user has
            // edited or extended is left as it is.
            if (textbox != null && (textbox.Text.Length == defaultComment.Length && textbox.Text.Contains(defaultComment)))
            {
                textbox.Clear();
            }
        }
    }
}
