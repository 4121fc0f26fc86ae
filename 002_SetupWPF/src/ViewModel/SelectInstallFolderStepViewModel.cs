/*
 * Lets the user choose an install folder from a tree of fixed, ready drives, and opens the tree
 * down to the current destination at start. Tree nodes call back into SelectedFolderChanged when a
 * node is selected, NewFolderSelected when a new-folder entry is picked, and FocusLost when a new
 * folder's name is committed. Each callback checks the node and its ancestors against a character
 * pattern and a path validator, then updates IsInstallationAllowed, WarningText and _installDir.
 * Select checks _installDir again, reports the change and writes it into the shared PageContext
 * before navigating to the install step. Decline navigates there without changing the destination.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using SetupWPF.Analytics;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Command;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Localization;
using SetupWPF.Navigation;
using SetupWPF.ViewModel.TreeView;

namespace SetupWPF.ViewModel
{
    public class SelectInstallFolderStepViewModel : BindableBase
    {
        /// <summary>
        /// Matches any one of &lt; &gt; : " \ / | ? * ; or a comma, because the commas inside the
        /// character class are literal characters too.
        /// </summary>
        private static readonly Regex regex = new Regex("[<,>,:,\",\\\\,/,|,?,*,;]");
        private PageContext _context;
        private bool _isInstallationAllowed = true;
        private string _selectText;
        private string _selectFolderText;
        private string _declineText;
        /// <summary>
        /// Holds the candidate destination. A selection that passes the name and path checks
        /// replaces it even when write permission then fails, and so does a newly created folder; a
        /// rejected name leaves the previous path in place.
        /// </summary>
        private string _installDir;
        private List<TreeViewDirectoryItem> _dirItems;
        private string _warningText;
        /// <summary>
        /// One provider builds the drive roots, the opened branches and the new-folder nodes, so
        /// they all get the same callbacks of this view model.
        /// </summary>
        private readonly ItemProvider _itemProvider = new ItemProvider();
        private string _requiredSpace;

        public string WarningText
        {
            get { return _warningText; }
            set { SetProperty(ref _warningText, value, nameof(WarningText)); }
        }

        public List<TreeViewDirectoryItem> DirItems
        {
            get { return _dirItems; }
            set { SetProperty(ref _dirItems, value, nameof(DirItems)); }
        }

        public string SelectText
        {
            get { return _selectText; }
            set { SetProperty(ref _selectText, value, nameof(SelectText)); }
        }

        public string DeclineText
        {
            get { return _declineText; }
            set { SetProperty(ref _declineText, value, nameof(DeclineText)); }
        }

        public string SelectFolderText
        {
            get { return _selectFolderText; }
            set { SetProperty(ref _selectFolderText, value, nameof(SelectFolderText)); }
        }

        public string RequiredSpace
        {
            get { return _requiredSpace; }
            set { SetProperty(ref _requiredSpace, value, nameof(RequiredSpace)); }
        }

        public bool IsInstallationAllowed
        {
            get { return _isInstallationAllowed; }
            set { SetProperty(ref _isInstallationAllowed, value, nameof(IsInstallationAllowed)); }
        }

        public Command OnSelectClick { get; private set; }

        public Command OnDeclineClick { get; private set; }

        public SelectInstallFolderStepViewModel(PageContext context)
        {
            _context = context;

            // Made absolute so that the path tests in ExpandByPath compare it against nodes'
            // full paths in the same form.
            _installDir = new DirectoryInfo(context.ProcessDto.Destination.Path).FullName;
            SelectFolderText = Localizer.Localize(LocalizationKeys.select_destination_path);
            SelectText = Localizer.Localize(LocalizationKeys.select);
            DeclineText = Localizer.Localize(LocalizationKeys.decline);
            WarningText = Localizer.Localize(LocalizationKeys.permissions_denied);

            // DriveInfo.Name gives root paths such as C:\, and these become the top-level nodes.
            // Removable, network and not-ready drives are left out.
            var drives = DriveInfo.GetDrives()
                .Where(x => x.DriveType == DriveType.Fixed && x.IsReady).ToList()
                .Select(x => x.Name);

            DirItems = new List<TreeViewDirectoryItem>();

            foreach (var drive in drives)
            {
                DirItems.AddRange(_itemProvider.GetDirectoryItems(drive,
                    SelectedFolderChanged, NewFolderSelected));
            }

            // Runs only after all roots exist, and opens only the branch whose paths occur inside
            // _installDir.
            foreach (var node in DirItems)
            {
                ExpandByPath(node, _installDir, _itemProvider);
            }

            OnSelectClick = new Command(Select);
            OnDeclineClick = new Command(Decline);

            // Sizes up to 1024 are shown in megabytes and larger ones in gigabytes. For example,
            // 800 gives the MB text with 800, while 2048 uses the GB text filled with
            // RequiredDiskSpaceAmountGb.
            RequiredSpace = AppSettings.RequiredDiskSpaceAmountMb <= 1024
                ? string.Format(Localizer.Localize(LocalizationKeys.discSpaceRequiredMb),
                    AppSettings.RequiredDiskSpaceAmountMb)
                : string.Format(Localizer.Localize(LocalizationKeys.discSpaceRequired),
                    AppSettings.RequiredDiskSpaceAmountGb);
        }

        /// <summary>
        /// Reads the explicit and inherited ACL rules as SIDs, and returns true as soon as an Allow
        /// rule for one of the current user's groups grants every bit in accessRight. A null or
        /// empty path, or any failure while reading the ACL, gives false; a user identity with no
        /// Groups gives true.
        /// </summary>
        public static bool DirectoryHasPermission(string directoryPath, FileSystemRights accessRight)
        {
            if (string.IsNullOrEmpty(directoryPath)) return false;

            try
            {
                var rules = Directory.GetAccessControl(directoryPath)
                    .GetAccessRules(true, true, typeof(SecurityIdentifier));

                var identity = WindowsIdentity.GetCurrent();
                if (identity.Groups == null)
                    return true;

                foreach (FileSystemAccessRule rule in rules)
                {
                    if (identity.Groups.Contains(rule.IdentityReference))
                    {
                        // All requested bits must be present. A request for AppendData is met by a
                        // rule holding Write, which includes AppendData, but not by a rule holding
                        // only ReadData.
                        if ((accessRight & rule.FileSystemRights) ==
                            accessRight)
                        {
                            if (rule.AccessControlType ==
                                AccessControlType.Allow)
                                return true;
                        }
                    }
                }
            }
            catch
            {
                //ignored
            }

            return false;
        }

        /// <summary>
        /// Walks down from directoryNode through the nodes whose folder holds path, opening
        /// each one and reloading its children with this view model's callbacks. The node whose
        /// FullName is path is selected, which fires SelectedFolderChanged. For C:\Games\X,
        /// the nodes C:\ and C:\Games are expanded and C:\Games\X is selected. Errors are logged
        /// per node, so one unreadable folder ends only its own branch.
        /// </summary>
        public void ExpandByPath(TreeViewDirectoryItem directoryNode, string path, ItemProvider provider)
        {
            try
            {
                if (string.IsNullOrEmpty(directoryNode.FullName)) return;
                var info = new DirectoryInfo(directoryNode.FullName);

                if (!TreeViewDirectoryItem.IsOnPath(directoryNode.FullName, path)) return;
                // Set before IsExpanded, so the selection callback runs before the children are
                // loaded.
                directoryNode.IsSelected = TreeViewDirectoryItem.IsOnPath(path, directoryNode.FullName);
                directoryNode.IsExpanded = true;

                var subFolderItems = provider.GetSubFolders(directoryNode, info,
                    SelectedFolderChanged, NewFolderSelected);
                // Setting IsExpanded has already reloaded Items inside the node; this replaces
                // them with the list that the recursion below walks.
                directoryNode.Items.Clear();
                directoryNode.Items.AddRange(subFolderItems);

                foreach (var item in subFolderItems)
                {
                    ExpandByPath(item, path, provider);
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[ExpandByPath] {e}");
            }
        }

        /// <summary>
        /// Checks a selected node and, if it passes, records it as the destination; write
        /// permission then decides IsInstallationAllowed.
        /// </summary>
        public void SelectedFolderChanged(TreeViewItem treeViewItem)
        {
            var full = treeViewItem.FullName;
            bool pathIsValid = App.Get<Validator>().IsWin7x32PathValid(full);
            // A name with a forbidden character is still accepted when it contains the node's own
            // full path. So a root node named C:\ with FullName C:\ passes despite its colon and
            // backslash.
            if (!pathIsValid || (regex.Matches(treeViewItem.Name).Count > 0 && !treeViewItem.Name.Contains(full)))
            {
                DisallowInstallation();
                return;
            }

            // Every ancestor must pass the same name rule, so a folder beneath a badly named
            // parent is rejected too.
            var parent = treeViewItem.Parrent;
            while (parent != null)
            {
                if (regex.Matches(parent.Name).Count > 0 && !parent.Name.Contains(parent.FullName))
                {
                    DisallowInstallation();
                    return;
                }

                parent = parent.Parrent;
            }

            // Resets the warning to the permission text, because an earlier rejection may have
            // left another message, such as folder_already_exists.
            WarningText = Localizer.Localize(LocalizationKeys.permissions_denied);
            // AppendData is the right tested here. When the test fails, _installDir is still
            // updated on the next line, but installation stays disallowed.
            IsInstallationAllowed = DirectoryHasPermission(full,
                FileSystemRights.AppendData);
            _installDir = treeViewItem.FullName;
        }

        /// <summary>
        /// Handles a node's new-folder entry. After the same name checks, it deselects the entry
        /// and has the provider add an editable folder node whose name commit calls FocusLost.
        /// Every path through the method ends with RefreshDirItems.
        /// </summary>
        public void NewFolderSelected(TreeViewItem treeViewItem)
        {
            var full = treeViewItem.FullName;
            // Unlike SelectedFolderChanged, this check has no exemption for names that contain
            // their own full path.
            if (regex.Matches(treeViewItem.Name).Count > 0 || !App.Get<Validator>().IsWin7x32PathValid(full))
            {
                DisallowInstallation();
                RefreshDirItems();
                return;
            }

            var parent = treeViewItem.Parrent;
            while (parent != null)
            {
                if (regex.Matches(parent.Name).Count > 0 && !parent.Name.Contains(parent.FullName))
                {
                    DisallowInstallation();
                    RefreshDirItems();
                    return;
                }

                parent = parent.Parrent;
            }

            // Setting it to false triggers no callback, because OnItemSelected acts only on true.
            treeViewItem.IsSelected = false;
            _itemProvider.CreateNewFolder(treeViewItem as TreeViewDirectoryItem, SelectedFolderChanged,
                NewFolderSelected, FocusLost);
            RefreshDirItems();
        }

        /// <summary>
        /// Commits an edited new-folder node. Until now the node's FullName holds the parent folder
        /// and its Name holds the typed text, so the directory to create is the two combined. A bad
        /// name removes the node. An existing target, or a failure to create it, also removes the
        /// node and disallows installation. On success the node becomes a fixed folder and the new
        /// destination.
        /// </summary>
        public void FocusLost(TreeViewDirectoryItem treeViewDirectoryItem)
        {
            var pathIsValid = App.Get<Validator>().IsWin7x32PathValid(treeViewDirectoryItem.FullName);
            if (regex.Matches(treeViewDirectoryItem.Name).Count > 0 || !pathIsValid)
            {
                DisallowInstallation();
                treeViewDirectoryItem.Parrent.Items.Remove(treeViewDirectoryItem);
                return;
            }

            var parent = treeViewDirectoryItem.Parrent;
            while (parent != null)
            {
                if (regex.Matches(parent.Name)
                        .Count > 0 && !parent.Name.Contains(parent.FullName))
                {
                    DisallowInstallation();
                    return;
                }

                parent = parent.Parrent;
            }

            var newDir = Path.Combine(treeViewDirectoryItem.FullName, treeViewDirectoryItem.Name);

            // Only the outer whitespace of the combined path is trimmed; the typed name itself
            // keeps its spaces.
            newDir = newDir.Trim();

            treeViewDirectoryItem.IsSelected = false;

            if (Directory.Exists(newDir))
            {
                var trimmedName = treeViewDirectoryItem.Name.Trim();
                // Empty, blank or all-dot names resolve to a folder that already exists; for
                // example, C:\Games combined with .. points at C:\. These names get the generic
                // permission text instead of the already-exists message.
                var reason = trimmedName.Length == 0 || trimmedName.All(x => x == '.') ?
                    null : Localizer.Localize(LocalizationKeys.folder_already_exists);
                DisallowInstallation(reason);
                treeViewDirectoryItem.Parrent.Items.Remove(treeViewDirectoryItem);
                RefreshDirItems();
                return;
            }

            try
            {
                Directory.CreateDirectory(newDir);
            }
            catch (Exception)
            {
                DisallowInstallation();
                treeViewDirectoryItem.Parrent.Items.Remove(treeViewDirectoryItem);
                RefreshDirItems();
                return;
            }

            // FullName now points at the new folder itself. With CanChange false,
            // OnLostFocusAction ignores any later focus loss.
            treeViewDirectoryItem.FullName = newDir;
            IsInstallationAllowed = true;
            treeViewDirectoryItem.CanChange = false;
            treeViewDirectoryItem.Name = treeViewDirectoryItem.Name;
            _installDir = newDir;
        }

        /// <summary>
        /// IsForbidden is checked before IsInstallationAllowed, so a forbidden _installDir blocks
        /// the step even when the last callback allowed it.
        /// </summary>
        public void Select()
        {
            if (IsForbidden())
                DisallowInstallation();

            if (!IsInstallationAllowed)
                return;

            // The change is reported only after the checks pass, and before navigating.
            LogInstallationFolderChanged();

            GoBack(_installDir);
        }

        /// <summary>
        /// Sends a default installer log entry of type InstallChange and an InstallChange event
        /// with no payload.
        /// </summary>
        private static void LogInstallationFolderChanged()
        {
            App.Get<InstallerLogsApi>().Send(
                InstallerLogDto.CreateDefault().With(x => x.Type = LogType.InstallChange));
            App.Get<CollectorApi>().Send(EventName.InstallChange, null);
        }

        public void Decline()
        {
            GoBack();
        }

        /// <summary>
        /// Drive roots are never forbidden, because a root such as C:\ has the name C:\, which the
        /// pattern would match. An error counts as not forbidden and leaves the decision to
        /// IsInstallationAllowed.
        /// </summary>
        private bool IsForbidden()
        {
            try
            {
                var info = new DirectoryInfo(_installDir);
                if (info.Root.Name == info.FullName) return false;

                return regex.Matches(info.Name).Count > 0 || !App.Get<Validator>().IsWin7x32PathValid(_installDir);
            }
            catch (Exception e)
            {
                Logger.LogError($"[IsForbidden] {e}");
                return false;
            }
        }

        /// <summary>
        /// With a destination, wraps it, rejects paths that Path.GetFullPath cannot resolve, and
        /// stores the rest in the shared context with IsLocationChanged set. Without a destination
        /// it only navigates. Any exception is logged and leaves the user on this step.
        /// </summary>
        private void GoBack(string destination = null)
        {
            try
            {
                if (destination != null)
                {
                    var dest = new InstallCustomDestinationDirectory(destination);
                    if (!IsPathValid(dest.Path))
                    {
                        DisallowInstallation();
                        return;
                    }
                    _context.ProcessDto.Destination = dest;
                    _context.IsLocationChanged = true;
                }

                App.Get<NavigationManager>()
                    .Show(Step.GameThemeInstall, _context);
            }
            catch (Exception e)
            {
                Logger.LogError($"[GoBack] {e}");
            }
        }

        private bool IsPathValid(string path)
        {
            try
            {
                // Path.GetFullPath throws on illegal characters, unsupported formats and paths
                // that are too long, and this method turns any such exception into false.
                Path.GetFullPath(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void RefreshDirItems()
        {
            // Copies the nodes into a new list, so DirItems is given a different instance from the
            // current one while the nodes themselves stay shared.
            var items = new TreeViewDirectoryItem[_dirItems.Count];
            _dirItems.CopyTo(items);
            DirItems = items.ToList();
        }

        private void DisallowInstallation(string reason = null)
        {
            // A missing or empty reason falls back to the permission text.
            WarningText = string.IsNullOrEmpty(reason)
                ? Localizer.Localize(LocalizationKeys.permissions_denied)
                : reason;
            IsInstallationAllowed = false;
        }
    }
}
