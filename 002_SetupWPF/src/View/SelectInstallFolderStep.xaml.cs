/*
 * Lets the user pick an install folder in a tree and name a new folder. Forbidden characters typed
 * into the new-folder box are rejected, the keypad asterisk is blocked, and a newly selected tree
 * item is focused and scrolled into view.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SetupWPF.Model;
using SetupWPF.View.Animation;
using SetupWPF.View.Components;
using SetupWPF.ViewModel;
using TreeView = System.Windows.Controls.TreeView;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for SelectInstallFolderStep.xaml
    /// </summary>
    public partial class SelectInstallFolderStep
    {
        /// <summary>
        /// Characters that are rejected in a new folder name
        /// </summary>
        private static readonly Regex regex = new Regex("[<,>,:,\",\\\\,/,|,?,*,;]");

        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public SelectInstallFolderStep()
        {
            // The page slides and fades in from the bottom over 0.6 seconds.
            AnimationSeconds = 0.6f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }

        /// <summary>
        /// Runs on text input to the new-folder box and filters each typed composition against the
        /// forbidden-character pattern.
        /// </summary>
        private void CreateFolderTextBox_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            // Commas inside the character class are literal, so a comma is rejected along with the
            // characters between them. For example, typing "a:b" blocks the ":".
            if (regex.Matches(e.Text).Count > 0)
            {
                // Marking the input as handled stops the TextBox from inserting the rejected text.
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Runs on key-down, before any text input is produced.
        /// </summary>
        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The numeric keypad * key is stopped at key-down, in addition to "*" being in the
            // rejected-character pattern.
            if (e.Key == Key.Multiply)
                e.Handled = true;
        }

        /// <summary>
        /// Runs when a tree item is selected. A sender that is not a TreeViewItem is ignored.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item == null)
                return;

            // Focusing the item and then scrolling to it keeps the selected folder visible in a
            // long tree.
            item.Focus();
            item.BringIntoView();

            // Marking the event as handled keeps it from bubbling on to ancestor items that use
            // the same handler, so focus stays on the selected item instead of moving to a parent.
            e.Handled = true;
        }
    }
}
