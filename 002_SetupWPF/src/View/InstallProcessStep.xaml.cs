/*
 * Shows the install progress page. It slides and fades in from the right over 0.8 seconds,
 * matching the deletion progress page.
 */
using System.Windows;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for InstallProcessStep.xaml
    /// </summary>
    public partial class InstallProcessStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public InstallProcessStep()
        {
            AnimationSeconds = 0.8f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeInFromRight;
            InitializeComponent();
        }
    }
}
