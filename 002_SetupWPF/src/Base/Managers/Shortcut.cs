using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using SetupWPF.Base.Logging;
using SetupWPF.Managers;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// Windows shell links (.lnk) through the shell's IShellLinkW / IPersistFile.
    /// </summary>
    public static class Shortcut
    {
        private const int MaxPath = 260;
        private const int StgmRead = 0x00000000;
        private const int SlgpRawPath = 0x4;
        private const int ShcneAssocChanged = 0x08000000;
        private const int ShcnfIdList = 0x0000;

        public class ShortcutLink
        {
            public string TargetPath { get; set; }
        }

        /// <summary>
        /// Writes a shell link. iconIndex is used only with an iconPath; showCmd is an SW_* value.
        /// </summary>
        public static void Create(string fileName, string targetPath, string arguments, string workingDirectory,
            string description, int iconIndex, string iconPath, int showCmd)
        {
            var link = (IShellLinkW)new CShellLink();
            try
            {
                link.SetPath(targetPath);
                link.SetArguments(arguments ?? "");
                link.SetWorkingDirectory(workingDirectory ?? "");
                link.SetDescription(description ?? "");
                link.SetShowCmd(showCmd);
                if (!string.IsNullOrEmpty(iconPath))
                {
                    link.SetIconLocation(iconPath, iconIndex);
                }

                ((IPersistFile)link).Save(fileName, true);
                Logger.Log($"[Shortcut] Created {fileName} -> {targetPath}");
            }
            finally
            {
                Marshal.FinalReleaseComObject(link);
            }
        }

        /// <summary>
        /// The link's target as stored; an empty string when it has none.
        /// </summary>
        public static ShortcutLink ReadTargetPath(string fileName)
        {
            var link = (IShellLinkW)new CShellLink();
            try
            {
                ((IPersistFile)link).Load(fileName, StgmRead);
                var path = new StringBuilder(MaxPath);
                link.GetPath(path, path.Capacity, IntPtr.Zero, SlgpRawPath);
                return new ShortcutLink { TargetPath = Environment.ExpandEnvironmentVariables(path.ToString()) };
            }
            finally
            {
                Marshal.FinalReleaseComObject(link);
            }
        }

        /// <summary>
        /// Clears the icon cache and tells the shell to refresh the desktop's icons.
        /// </summary>
        public static void UpdateDesktopCache()
        {
            new MachineCacheManager().TryClearIconCache();
            SHChangeNotify(ShcneAssocChanged, ShcnfIdList, IntPtr.Zero, IntPtr.Zero);
        }

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        [ClassInterface(ClassInterfaceType.None)]
        private class CShellLink
        {
        }

        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, int fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
    }
}
