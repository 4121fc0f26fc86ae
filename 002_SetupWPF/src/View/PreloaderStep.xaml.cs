/*
 * Shows the preloader page. It appears without a load animation, with the duration set to 0.4
 * seconds.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;
using ShutdownMode = System.Windows.ShutdownMode;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for PreloaderStep.xaml
    /// </summary>
    public partial class PreloaderStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public PreloaderStep()
        {
            AnimationSeconds = 0.4f;
            PageLoadAnimation = PageAnimationType.None;
            InitializeComponent();
        }
    }
}
