/*
 * Shows the page stating that installation was aborted. It appears without a load animation.
 */
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for InstallIsAbortedStep.xaml
    /// </summary>
    public partial class InstallIsAbortedStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public InstallIsAbortedStep()
        {
            AnimationSeconds = 0.4f;
            PageLoadAnimation = PageAnimationType.None;
            InitializeComponent();
        }
    }
}
