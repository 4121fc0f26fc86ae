using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SetupWPF
{
    /// <summary>
    /// This class work with lib which are contains icons
    /// </summary>
    public static class DefaultIcons
    {
        private const string ShellIconsLib = @"C:\WINDOWS\System32\shell32.dll";

        /// <summary>
        /// Get concrete icon from library
        /// </summary>
        /// <param name="index">Index of icon from library</param>
        /// <returns>Return icon</returns>
        public static Icon GetIcon(IconType index) => Icon.FromHandle(ExtractIcon(IntPtr.Zero, ShellIconsLib, (int)index));

        [DllImport("shell32.dll")]
        private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

        /// <summary>
        /// Available icons indexes
        /// </summary>
        public enum IconType
        {
            Folder = 3,
            Hard = 8
        }

        /// <summary>
        /// Gets hard disk icons.
        /// </summary>
        /// <value>
        /// The hard disk.
        /// </value>
        public static Icon HardDisk => GetIcon(IconType.Hard);

        /// <summary>
        /// Gets folder icons.
        /// </summary>
        /// <value>
        /// The folder.
        /// </value>
        public static Icon Folder => GetIcon(IconType.Folder);
    }
}
