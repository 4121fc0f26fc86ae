/*
 * A folder node that loads its child folders whenever IsExpanded is set, and passes its selection
 * and new-folder callbacks on to the children it builds. Nodes created with CanChange true are
 * editable new folders. The view's lost-focus command forwards such a node to the focus-lost
 * callback until CanChange is cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows;
using SetupWPF.Base.Command;
using SetupWPF.Base.Logging;

namespace SetupWPF.ViewModel.TreeView
{
    public class TreeViewDirectoryItem : TreeViewItem
    {
        private bool _isExpanded;
        private bool _canChange;
        private readonly Action<TreeViewItem> _newFolderCreated;
        private readonly Action<TreeViewDirectoryItem> _focusLost;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            // Any assignment, true or false, clears Items and reloads them from disk, so
            // collapsing a node reloads it too.
            set
            {
                SetProperty(ref _isExpanded, value, nameof(IsExpanded));
                OnItemExpanded();
            }
        }

        public bool CanChange
        {
            get { return _canChange; }
            set { SetProperty(ref _canChange, value, nameof(CanChange)); }
        }

        private void OnItemExpanded()
        {
            Items.Clear();

            var itemProvider = new ItemProvider();
            // The children get this node's Changed and new-folder callbacks, but no focus-lost
            // callback.
            var subFolders = itemProvider.GetSubFolders(this,
                new DirectoryInfo(FullName), Changed, _newFolderCreated);

            Items.AddRange(subFolders);
        }

        /// <summary>
        /// True when path is the folder or lies under it, in any letter case (C:\Game is not on C:\Games\X).
        /// </summary>
        public static bool IsOnPath(string folder, string path)
        {
            var separator = Path.DirectorySeparatorChar;
            return (path.TrimEnd(separator) + separator).StartsWith(folder.TrimEnd(separator) + separator, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Expands this node when path is its folder or lies under it, then reloads the children and
        /// repeats the walk for each one. Setting IsExpanded has already loaded the children once,
        /// and this second load replaces them. A null result keeps the children from that first
        /// load.
        /// </summary>
        public void ExpandByPath(string path)
        {
            Logger.Log("ExpandByPath.path: " + path);
            Logger.Log("ExpandByPath.FullName: " + FullName);
            if (!IsOnPath(FullName, path))
                return;

            IsExpanded = true;

            var itemProvider = new ItemProvider();
            var subFolders = itemProvider.GetSubFolders(this,
                new DirectoryInfo(FullName), Changed, _newFolderCreated);

            if (subFolders == null)
                return;

            Items.Clear();
            Items.AddRange(subFolders);

            foreach (var item in Items)
            {
                item.ExpandByPath(path);
            }
        }

        public Command OnLostFocus { get; private set; }

        public TreeViewDirectoryItem(TreeViewDirectoryItem parrent, Action<TreeViewItem> changed,
            Action<TreeViewItem> newFolderCreated, string icon, bool canChange = false,
            Action<TreeViewDirectoryItem> focusLost = null) : base(parrent, changed, icon)
        {
            CanChange = canChange;
            Items = new List<TreeViewDirectoryItem>();
            _newFolderCreated = newFolderCreated;
            _focusLost = focusLost;
            OnLostFocus = new Command(OnLostFocusAction);
        }

        public List<TreeViewDirectoryItem> Items { get; set; }

        public void AddDirItem(TreeViewDirectoryItem directoryItem)
        {
            Items.Add(directoryItem);
        }

        public void AddDirItem(TreeViewDirectoryItem directoryItem, int index)
        {
            Items.Insert(index, directoryItem);
        }

        private void OnLostFocusAction()
        {
            // Fixed folders ignore focus loss; only editable nodes report it.
            if (!CanChange)
                return;

            _focusLost?.Invoke(this);
        }
    }
}
