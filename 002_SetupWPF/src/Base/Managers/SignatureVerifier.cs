using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// Checks a downloaded installer before the setup runs it elevated: its Authenticode signature must be valid
    /// (WinVerifyTrust) and made by Microsoft, the publisher of the runtimes the setup installs.
    /// </summary>
    public static class SignatureVerifier
    {
        private const string Publisher = "O=Microsoft Corporation";

        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Starts the process's file only when it is signed by Microsoft; the file is held open from the check until
        /// it runs, so it cannot be swapped in between.
        /// </summary>
        public static void StartSignedByMicrosoft(Process process)
        {
            var filePath = process.StartInfo.FileName;
            using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (!IsSignedByMicrosoft(filePath))
                {
                    throw new InvalidOperationException($"{filePath} is not signed by Microsoft");
                }

                process.Start();
            }
        }

        private static bool IsSignedByMicrosoft(string filePath)
        {
            var fileInfo = new WinTrustFileInfo { StructSize = Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = filePath };
            var fileInfoPtr = Marshal.AllocHGlobal(fileInfo.StructSize);
            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
                // no UI, no revocation check, one file, no state kept
                var data = new WinTrustData { StructSize = Marshal.SizeOf(typeof(WinTrustData)), UIChoice = 2, UnionChoice = 1, FileInfo = fileInfoPtr };
                return WinVerifyTrust(new IntPtr(-1), GenericVerifyV2, ref data) == 0
                       && X509Certificate.CreateFromSignedFile(filePath).Subject.Contains(Publisher);
            }
            finally
            {
                Marshal.DestroyStructure(fileInfoPtr, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfoPtr);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int StructSize;
            [MarshalAs(UnmanagedType.LPWStr)] public string FilePath;
            public IntPtr File;
            public IntPtr KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int StructSize;
            public IntPtr PolicyCallbackData;
            public IntPtr SIPClientData;
            public int UIChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public IntPtr FileInfo;
            public int StateAction;
            public IntPtr StateData;
            public IntPtr URLReference;
            public int ProvFlags;
            public int UIContext;
            public IntPtr SignatureSettings;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr window, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, ref WinTrustData data);
    }
}
