/*
 * Hosts the antivirus questionnaire page. It slides and fades in from the bottom, and it empties
 * the comment box on focus only while the box still shows the localized placeholder text, so
 * anything the user typed is kept.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.Model.Localization;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for AntivirusQuestionaryStep.xaml
    /// </summary>
    public partial class AntivirusQuestionaryStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public AntivirusQuestionaryStep()
        {
            // Both animation settings are assigned before InitializeComponent builds the XAML
            // content.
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
            var textbox = sender as TextBox;
            var defaultComment = Localizer.Localize(LocalizationKeys.antivirusQuestionaryComment);
            // Equal length plus Contains means the text must equal the placeholder exactly. For a
            // 10-character placeholder, an 11-character text that starts with it fails the length
            // test and is kept.
            if (textbox != null && (textbox.Text.Length == defaultComment.Length && textbox.Text.Contains(defaultComment)))
            {
                textbox.Clear();
            }
        }
    }
}
