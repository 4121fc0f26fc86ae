using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SetupWPF.View
{
    public partial class SelectInstallFolderStepPortrait : BasePage
    {
        private static readonly System.Text.RegularExpressions.Regex regex
            = new System.Text.RegularExpressions.Regex("[<,>,:,\",\\\\,/,|,?,*,;]");

        public SelectInstallFolderStepPortrait()
        {
            AnimationSeconds = 0.6f;
            PageLoadAnimation = Animation.PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }

        public override Base.Bindable.BindableBase Build(ViewModel.PageContext pageContext)
        {
            return new ViewModel.SelectInstallFolderStepViewModel(pageContext);
        }

        //Symbol restriction for input
        private void CreateFolderTextBox_OnTextInput(object sender, TextCompositionEventArgs e)
        {
            if (regex.Matches(e.Text).Count > 0)
            {
                e.Handled = true; //Check for problematic symbols in folder name
            }
            base.OnPreviewTextInput(e);
        }

        //Take the typed name of a new folder when its box loses focus
        private void CreateFolderTextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as ViewModel.TreeView.TreeViewDirectoryItem)?.OnLostFocus.Execute(null);
        }

        //Ignore "*" on numpad in treeview
        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Multiply)
            {
                e.Handled = true;
            }
        }

        //Focus and scroll to the selected tree item
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item == null)
                return;
            item.Focus();
            item.BringIntoView();
            e.Handled = true;
        }
    }
}
