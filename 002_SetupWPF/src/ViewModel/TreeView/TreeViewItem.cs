/*
 * Base tree node holding a display name, an icon, a full path and a link to its parent. Setting
 * IsSelected to true calls the Changed callback with the node, while setting it to false calls
 * nothing. Parrent chains up to the root, where it is null, and the view model walks that chain to
 * check ancestor names.
 */
using System;

using SetupWPF.Base.Bindable;

namespace SetupWPF.ViewModel.TreeView
{
    public class TreeViewItem : BindableBase
    {
        private string _icon;
        private string _name;
        private bool _isSelected;
        protected readonly Action<TreeViewItem> Changed;
        public string FullName { get; set; }

        public string Image
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value, nameof(Image)); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, nameof(Name)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value, nameof(IsSelected));
                OnItemSelected();
            }
        }

        public TreeViewDirectoryItem Parrent { get; protected set; }

        public TreeViewItem(TreeViewDirectoryItem parrent, Action<TreeViewItem> changed,
            string icon)
        {
            _icon = icon;
            Changed = changed;
            Parrent = parrent;
        }

        protected virtual void OnItemSelected()
        {
            if (!IsSelected)
                return;

            Changed?.Invoke(this);
        }
    }
}
