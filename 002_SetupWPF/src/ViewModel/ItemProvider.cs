/*
 * Builds the folder tree for choosing an install location. GetDirectoryItems puts the path on a
 * temporary root, ListDirectory fills that root with one node for the path, and
 * CreateDirectoryNode gives that node only its direct subfolders through GetSubFolders. Each
 * subfolder gets one placeholder child so it can be drawn as expandable before its contents are
 * read. A folder where new entries may be created also gets a "new folder" entry at the head of
 * its list, and CreateNewFolder inserts a new selected entry into a parent's list.
 */
using SetupWPF.Model.Localization;
using System;
using SetupWPF.ViewModel.TreeView;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.IO;

namespace SetupWPF.ViewModel
{
    public class ItemProvider
    {
        /// <summary>
        /// The list is cleared first, so calling this again on the same node replaces its contents
        /// instead of appending; afterwards the node holds exactly one item, the result of
        /// CreateDirectoryNode.
        /// </summary>
        private void ListDirectory(TreeViewDirectoryItem rootNode, string path, Action<TreeViewItem> pathChanged, Action<TreeViewItem> newFolder)
        {
            rootNode.Items.Clear();
            var rootDirectoryInfo = new DirectoryInfo(path);
            rootNode.Items.Add(CreateDirectoryNode(rootDirectoryInfo, pathChanged, newFolder));
        }
        /// <summary>
        /// Returns null for a missing directory or one caught by the filters below; otherwise
        /// returns a node whose Items are its first level of subfolders.
        /// </summary>
        private TreeViewDirectoryItem CreateDirectoryNode(DirectoryInfo directoryInfo, Action<TreeViewItem> pathChanged, Action<TreeViewItem> newFolder)
        {
            if (!directoryInfo.Exists)
            {
                return null;
            }

            // A directory with no parent, such as a drive root, skips every filter, so a root
            // starting path is shown even if it carries the System or Hidden attribute.
            if (directoryInfo.Parent != null)
            {
                if ((directoryInfo.Attributes & FileAttributes.System) == FileAttributes.System)  // Cкрытые директории и директории запрешенные для перехода.
                {
                    return null;
                }

                if ((directoryInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)  // Cкрытые директории и директории запрешенные для перехода.
                {
                    return null;
                }

                // Special folders are matched by exact string equality on the full path.
                if (directoryInfo.FullName == Environment.GetFolderPath(Environment.SpecialFolder.System))
                {
                    return null;
                }

                if (directoryInfo.FullName == Environment.GetFolderPath(Environment.SpecialFolder.Windows))
                {
                    return null;
                }

                if (directoryInfo.FullName == Environment.GetFolderPath(Environment.SpecialFolder.AdminTools))
                {
                    return null;
                }
            }

            var directoryNode = new TreeViewDirectoryItem(null, pathChanged, newFolder, "../../../Resources/folder-icon.png")
            {
                Name = directoryInfo.Name,
                FullName = directoryInfo.FullName

            };
            directoryNode.Items = GetSubFolders(directoryNode, directoryInfo, pathChanged, newFolder);

            return directoryNode;
        }

        /// <summary>
        /// Lists one level only and reads nothing deeper; every child goes through the same skips
        /// as in CreateDirectoryNode and takes parrent as its parent item.
        /// </summary>
        public List<TreeViewDirectoryItem> GetSubFolders (TreeViewDirectoryItem parrent, DirectoryInfo directoryInfo, Action<TreeViewItem> pathChanged, Action<TreeViewItem> newFolder)
        {
            var items = new List<TreeViewDirectoryItem>();
            // AppendData on a directory is the right to create subdirectories, so the "new folder"
            // entry appears only where one could be made, always at index 0.
            if (SelectInstallFolderStepViewModel.DirectoryHasPermission(directoryInfo.FullName, FileSystemRights.AppendData))
            {
                // Both callback slots receive newFolder, while ordinary folder nodes get
                // pathChanged in the first slot.
                var newFolderItem = new TreeViewDirectoryItem(parrent, newFolder, newFolder, "../../../Resources/add-folder-icon.png")
                {
                    Name = Localizer.Localize(LocalizationKeys.new_folder),
                    FullName = "",

                };
                items.Add(newFolderItem);
            }

            foreach (var subDirectoryInfo in directoryInfo.GetDirectories())
            {
                if (subDirectoryInfo.Parent != null)
                {
                    if ((subDirectoryInfo.Attributes & FileAttributes.System) == FileAttributes.System)  // Cкрытые директории и директории запрешенные для перехода.
                    {
                        continue;
                    }

                    if ((subDirectoryInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        continue;
                    }

                    if (subDirectoryInfo.FullName == Environment.GetFolderPath(Environment.SpecialFolder.System))
                    {
                        continue;
                    }

                    if (subDirectoryInfo.FullName == Environment.GetFolderPath(Environment.SpecialFolder.Windows))
                    {
                        continue;
                    }

                    if (subDirectoryInfo.FullName == Environment.GetFolderPath(Environment.SpecialFolder.AdminTools))
                    {
                        continue;
                    }                    
                }

                // The unnamed placeholder child set just below lets the tree show an expander
                // without listing this folder's contents yet.
                var subDirectoryNode = new TreeViewDirectoryItem(parrent, pathChanged, newFolder, "../../../Resources/folder-icon.png")
                {
                    Name = subDirectoryInfo.Name,
                    FullName = subDirectoryInfo.FullName
                };

                //загрушка для расскрытия виртуального элемента
                subDirectoryNode.Items = new List<TreeViewDirectoryItem>() { new TreeViewDirectoryItem(subDirectoryNode, pathChanged, newFolder, "../../../Resources/folder-icon.png") };

                items.Add(subDirectoryNode);
            }
            return items;
        }

        /// <summary>
        /// The returned list is the temporary root's Items, holding the single entry produced for
        /// path.
        /// </summary>
        public List<TreeViewDirectoryItem> GetDirectoryItems(string path, Action<TreeViewItem> pathChanged, Action<TreeViewItem> newFolder)
        {
            var directoryNode = new TreeViewDirectoryItem(null, pathChanged, newFolder, "../../../Resources/folder-icon.png")
            {
                Name = path
            };
            ListDirectory(directoryNode, directoryNode.Name, pathChanged, newFolder);

            return directoryNode.Items;
        }

        /// <summary>
        /// The new entry is inserted at index 1 of the given item's parent, right after a "new
        /// folder" entry at index 0. It starts selected, with a one-space name and the parent's
        /// path as FullName, and focusLost is passed to its constructor.
        /// </summary>
        public void CreateNewFolder(TreeViewDirectoryItem treeViewDirectoryItem, Action<TreeViewItem> pathChanged, Action<TreeViewItem> newFolder, Action<TreeViewDirectoryItem> focusLost)
        {
            treeViewDirectoryItem.Parrent.AddDirItem(new TreeViewDirectoryItem(treeViewDirectoryItem.Parrent, pathChanged, newFolder, "../../../Resources/folder-icon.png", true, focusLost)
            {
                FullName = treeViewDirectoryItem.Parrent.FullName,
                Name = " ",
                IsSelected = true
            }, 1);
        }
    };

}
