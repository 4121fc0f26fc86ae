/*
 * Shows the page that confirms deletion, sliding and fading it in from the bottom over 0.4
 * seconds.
 */
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for DeleteConfirmStep.xaml
    /// </summary>
    public partial class DeleteConfirmStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public DeleteConfirmStep()
        {
            // The duration matches the questionnaire pages, so moving between them animates at the
            // same pace.
            AnimationSeconds = 0.4f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }
    }
}
