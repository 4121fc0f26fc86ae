/*
 * Sets up the portrait waiting page with a 0.4-second animation time and no page-load animation;
 * its initialization step does nothing.
 */
using System.Windows.Media.Animation;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    public partial class PreloaderStepPortrait
    {
        public PreloaderStepPortrait()
        {
            AnimationSeconds = .4f;
            PageLoadAnimation = PageAnimationType.None;
            InitializeComponent();
        }

        public override void Initialize()
        {
        }
    }
}
