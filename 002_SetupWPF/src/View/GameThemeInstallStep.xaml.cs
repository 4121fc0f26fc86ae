/*
 * Shows the game theme install page. It uses no load animation but still sets a 0.3-second
 * animation duration before building the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;
using SetupWPF.Model;
using SetupWPF.Model.Localization;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for GameThemeInstallStep.xaml
    /// </summary>
    public partial class GameThemeInstallStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public GameThemeInstallStep()
        {
            AnimationSeconds = 0.3f;
            // With None, the page appears immediately instead of sliding in.
            PageLoadAnimation = PageAnimationType.None;
            InitializeComponent();
        }
    }
}
