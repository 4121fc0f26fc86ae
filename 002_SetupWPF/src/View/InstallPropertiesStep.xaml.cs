/*
 * Shows the install options page. It derives from Page, not BasePage, so none of the animation
 * settings used by the other steps apply to it.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.ViewModel;
using SetupWPF.Model;
using SetupWPF.Model.Localization;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for InstallPropertiesStep.xaml
    /// </summary>
    public partial class InstallPropertiesStep : Page
    {
        /// <summary>
        /// Initiate the XAML 
        /// </summary>
        public InstallPropertiesStep()
        {
            InitializeComponent();
        }
    }
}
