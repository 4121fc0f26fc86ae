/*
 * Shows the terms of use page. It slides and fades in from the bottom and uses BasePage's default
 * animation duration.
 */
using System.Windows;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for TermOfUseStep.xaml
    /// </summary>
    public partial class TermOfUseStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public TermOfUseStep()
        {
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }
    }
}
