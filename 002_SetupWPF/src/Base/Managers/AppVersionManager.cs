/*
 * Decides how the running setup relates to an installed copy, and picks which version folders to
 * keep or delete. The running version is parsed once in the constructor. The installed version,
 * build version and install folder are read from the registry wrapper on each call.
 * IsNewerVersionInstalled and IsSameVersionInstalled treat a missing registry version, or an empty
 * or missing install folder, as a first run, and the folder check then wipes the registry entry.
 * The directory helpers read subfolder names as versions, sort them highest first and split them
 * at MaxAvailableVersions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SetupWPF.Base.Logging;
using SetupWPF.Model;
using SetupWPF.Model.Install.Update;

namespace SetupWPF.Base.Managers
{
    public class AppVersionManager
    {
        public AppVersionInfoDto RelevantBundle { get; set; }
        
        private readonly WindowsRegistry _registry;
        private readonly Version _currenVersion;
        /// <summary>
        /// Number of newest version folders to keep. The relevant list holds at most this many, and
        /// the deprecated list holds every valid folder after them.
        /// </summary>
        public const int MaxAvailableVersions = 2;
        
        public string Current => Configuration.ResourcesConfig.GetVersion();

        public AppVersionManager(WindowsRegistry registry)
        {
            _registry = registry;
            // System.Version throws on a string it cannot parse, so a malformed configured version
            // makes construction fail.
            _currenVersion = new Version(Configuration.ResourcesConfig.GetVersion());
            Logger.Log($"Current version - {_currenVersion}");
        }
        
        /// <summary>
        /// Returns the subfolder whose name parses to the highest valid AppVersion, using
        /// AppVersion's own ordering. Returns null when the folder is null, empty or missing, or
        /// when it holds no valid version name.
        /// </summary>
        public string GetHighestVersionDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return null;
            }
            
            return Directory.GetDirectories(directory)
                .Select(x => new {path = x, version = new AppVersion(Path.GetFileName(x))})
                .Where(x => x.version.IsValid)
                .OrderByDescending(x => x.version)
                .FirstOrDefault()?.path;
        }

        public bool IsNewerVersionInstalled(bool checkBuildVersion = false)
        {
            var regData =  _registry.InstallData;

            // Both checks run before the test, so the folder check, which may clear the registry,
            // runs even when the registry version is already empty.
            var isVersionEmpty = CheckEmptyVersionInRegistry();
            var isFolderEmpty = CheckEmptyInstallFolder();
            
            // first run
            if (isVersionEmpty || isFolderEmpty)
            {
                return false;
            }

            var registryVersion = new Version(regData.Version);
            if (checkBuildVersion && _currenVersion == registryVersion)
            {
                var currentBuildVersion = new Version(Configuration.ResourcesConfig.GetBuildVersion());
                var installBuildVersion = new Version(regData.BuildVersion);
                return currentBuildVersion < installBuildVersion;
            }
            
            return _currenVersion < registryVersion;
        }
        
        public bool IsAnyVersionInstalled()
        {
            // Same test as the first-run checks, but without logging or registry cleanup. A
            // missing folder counts as empty here too.
            return _registry.InstallData.Version != null && !IsDirectoryEmpty(_registry.InstallData?.InstalledFolder);
        }
        
        public bool IsSameVersionInstalled(bool checkBuildVersion = false)
        {
            // first run
            if (CheckEmptyVersionInRegistry() || CheckEmptyInstallFolder())
            {
                return false;
            }

            var registryVersion = new Version(_registry.InstallData.Version);
            if (!checkBuildVersion)
            {
                return _currenVersion == registryVersion;
            }
            
            // With checkBuildVersion, both the version and the build must match.
            var currentBuildVersion = new Version(Configuration.ResourcesConfig.GetBuildVersion());
            var installBuildVersion = new Version(_registry.InstallData.BuildVersion);
            return _currenVersion == registryVersion && currentBuildVersion == installBuildVersion;
        }

        /// <summary>
        /// Needs only a recorded version, not an installed folder, and never clears the registry.
        /// </summary>
        public bool IsUpgradeMode()
        {
            var regData = _registry.InstallData;
            if (regData.Version == null)
            {
                return false;
            }
            
            var registryVersion = new Version(regData.Version);
            var currentBuildVersion = new Version(Configuration.ResourcesConfig.GetBuildVersion());
            var installBuildVersion = new Version(regData.BuildVersion);
            return _currenVersion.CompareTo(registryVersion) > 0 || _currenVersion == registryVersion && currentBuildVersion > installBuildVersion;
        }

        /// <summary>
        /// Returns the valid version folders below the newest MaxAvailableVersions, highest first,
        /// so with five valid folders the lowest three come back. Returns null, not an empty list,
        /// when the folder is missing or holds two or fewer.
        /// </summary>
        public IEnumerable<string> GetDeprecatedVersionDirectories(string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return null;
            }
            List<string> versionDirectories = Directory.GetDirectories(directory)
                .Select(x => new {path = x, version = new AppVersion(Path.GetFileName(x))})
                .Where(x => x.version.IsValid)
                .OrderByDescending(x => x.version)
                .Select(x => x.path)
                .ToList();

            if (versionDirectories.Count <= MaxAvailableVersions)
            {
                return null;
            }

            versionDirectories.RemoveRange(0, MaxAvailableVersions);
            return versionDirectories;
        }

        /// <summary>
        /// Counterpart of GetDeprecatedVersionDirectories: the newest MaxAvailableVersions folders,
        /// or fewer if fewer exist. Gives an empty sequence when no name parses, and null only for
        /// a missing folder.
        /// </summary>
        public IEnumerable<string> GetRelevantVersionDirectories(string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return null;
            }
            return Directory.GetDirectories(directory)
                .Select(x => new {path = x, version = new AppVersion(Path.GetFileName(x))})
                .Where(x => x.version.IsValid)
                .OrderByDescending(x => x.version)
                .Select(x => x.path)
                .ToList()
                .Take(MaxAvailableVersions);
        }
        
        public bool IsDirectoryEmpty(string path)
        {
            // A null or missing path counts as empty, which the first-run checks rely on.
            if (!Directory.Exists(path))
            {
                return true;
            }
            return Directory.GetFileSystemEntries(path).Length == 0;
        }


        private bool CheckEmptyVersionInRegistry()
        {
            if (_registry.InstallData.Version != null)
            {
                Logger.Log($"[{nameof(IsNewerVersionInstalled)}] Version in registry is not empty");
                return false;
            }
            
            Logger.Log($"[{nameof(IsNewerVersionInstalled)}] Version in registry is empty");
            return true;
        }

        private bool CheckEmptyInstallFolder()
        {
            if (!IsDirectoryEmpty(_registry.InstallData.InstalledFolder))
            {
                Logger.Log($"[{nameof(IsNewerVersionInstalled)}] Install folder is not empty");
                return false;
            }

            Logger.Log($"[{nameof(IsNewerVersionInstalled)}] Install folder is empty");
            
            // An empty or missing install folder means the recorded install is gone, so the
            // registry entry is cleared, and later checks see an empty version as well.
            _registry.CleanRegistry();

            return true;
        }
    }
}
