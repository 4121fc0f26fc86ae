/*
 * Shows the game theme progress page. It sets no animation properties, so whatever defaults
 * BasePage holds apply.
 */
using System.Windows.Controls;
using SetupWPF.View.Animation;
using SetupWPF.View.Components;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for GameThemeInprogressStep.xaml
    /// </summary>
    public partial class GameThemeInprogressStep : BasePage
    {
        /// <summary>
        /// Initiate the XAML 
        /// </summary>
        public GameThemeInprogressStep()
        {
            InitializeComponent();
        }
    }
}
