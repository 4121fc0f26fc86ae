using System.ComponentModel;
using System.Runtime.InteropServices;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    public class MemoryInfoManager
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MemoryStatusEx
        {
            public uint dwLength;
            /// <summary>Percent of physical memory in use.</summary>
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx lpBuffer);

        /// <summary>
        /// GlobalMemoryStatusEx; all zero when the call fails.
        /// </summary>
        public MemoryStatusEx GetMemoryStatus()
        {
            var status = new MemoryStatusEx { dwLength = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            if (!GlobalMemoryStatusEx(ref status))
            {
                Logger.LogWarn($"[MemoryInfoManager] GlobalMemoryStatusEx failed: {new Win32Exception(Marshal.GetLastWin32Error()).Message}");
            }

            return status;
        }
    }
}
