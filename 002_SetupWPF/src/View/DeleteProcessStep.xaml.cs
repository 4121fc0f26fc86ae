/*
 * Shows the page that displays deletion in progress. It slides and fades in from the right over
 * 0.8 seconds, the same animation as the install progress page.
 */
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for DeleteProcessStep.xaml
    /// </summary>
    public partial class DeleteProcessStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public DeleteProcessStep()
        {
            AnimationSeconds = 0.8f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeInFromRight;
            InitializeComponent();
        }
    }
}
