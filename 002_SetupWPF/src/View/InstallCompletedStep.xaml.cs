/*
 * Shows the install-completed page. It sets no animation properties, so BasePage defaults apply.
 */
using System.Windows;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for InstallCompletedStep.xaml
    /// </summary>
    public partial class InstallCompletedStep : BasePage
    {
        /// <summary>
        /// Initiate the XAML 
        /// </summary>
        public InstallCompletedStep()
        {
            InitializeComponent();
        }
    }
}
