using System;
using Microsoft.Win32;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// Windows name and version, read from HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion
    /// (Environment.OSVersion reports 6.2 on Windows 10 for a process without a compatibility manifest).
    /// </summary>
    public class OsInfo
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>Product name, e.g. "Windows 7 Professional".</summary>
        public string Version { get; }

        /// <summary>"major.minor", e.g. "6.1" or "10.0".</summary>
        public string MajorMinorVersion { get; }

        /// <summary>"x64" or "x86".</summary>
        public string CpuArch { get; }

        public OsInfo()
        {
            var osVersion = Environment.OSVersion.Version;
            Version = Environment.OSVersion.VersionString;
            MajorMinorVersion = $"{osVersion.Major}.{osVersion.Minor}";
            CpuArch = Environment.Is64BitOperatingSystem ? "x64" : "x86";

            try
            {
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(CurrentVersionKey))
                {
                    if (key == null)
                    {
                        return;
                    }

                    var productName = key.GetValue("ProductName")?.ToString();
                    if (!string.IsNullOrEmpty(productName))
                    {
                        Version = productName;
                    }

                    // Windows 10 and later
                    var major = key.GetValue("CurrentMajorVersionNumber");
                    var minor = key.GetValue("CurrentMinorVersionNumber");
                    if (major != null && minor != null)
                    {
                        MajorMinorVersion = $"{major}.{minor}";
                    }
                    else if (key.GetValue("CurrentVersion") is string currentVersion)
                    {
                        MajorMinorVersion = currentVersion;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[OsInfo] {e.Message}");
            }
        }
    }
}
