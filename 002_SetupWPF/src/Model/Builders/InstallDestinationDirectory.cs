/*
 * Computes the default install folder as a root plus the product name, and recomputes it on every
 * read of Path. The root is local app data, or Program Files when the OS version string contains
 * "7" and the OS is 32-bit. In upgrade mode the root is instead the parent of the folder recorded
 * in the registry, when that record and its parent both exist.
 */
using System;
using System.IO;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Properties;

namespace SetupWPF.Model.Builders
{
    public class InstallDestinationDirectory : IDestinationDirectory
    {
        private readonly WindowsRegistry _registry = App.Get<WindowsRegistry>();
        private readonly AppVersionManager _versionManager = App.Get<AppVersionManager>();
        private readonly OsInfo _os = App.Get<OsInfo>();

        public string Path {
            get { return System.IO.Path.Combine(GetRoot(), Resources.ProductName); }
        }

        private string GetRoot()
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (_os.Version.Contains("7") && !Environment.Is64BitOperatingSystem) {
	            root = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
           
            if (!_versionManager.IsUpgradeMode())
            {
                return root;
            }
            
            if (_registry.InstallData == null || _registry.InstallData.InstalledFolder == null)
            {
                return root;
            }
            
            // A recorded folder C:\Games\Product gives the root C:\Games; a drive root has no
            // parent, so the default root is kept.
            var installDir = new DirectoryInfo(_registry.InstallData.InstalledFolder);

            if (installDir.Parent == null)
            {
                return root;
            }

            root = installDir.Parent.FullName;

            if (!_registry.IsMigratedBraredexPlay())
            {
                root = installDir.Parent.FullName;
            }
            
            return root;
        }
    }
}
