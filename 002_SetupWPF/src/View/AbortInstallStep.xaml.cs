/*
 * Shows the abort-install page, sliding and fading it in from the bottom.
 */
using System.Windows;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for AbortInstallStep.xaml
    /// </summary>
    public partial class AbortInstallStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public AbortInstallStep()
        {
            // At 0.25 seconds, this animation is shorter than the 0.4 seconds used by the
            // questionnaire and delete-confirm pages.
            AnimationSeconds = 0.25f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }
    }
}
