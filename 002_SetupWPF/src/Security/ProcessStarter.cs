using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using SetupWPF.Base.Logging;

namespace SetupWPF.Security
{
    /// <summary>
    /// Starts the launcher from the (elevated) setup without handing it administrator rights.
    /// </summary>
    public static class ProcessStarter
    {
        /// <summary>
        /// Starts exe with the token of the desktop shell (explorer), i.e. as the signed-in user without elevation.
        /// False when this process is not elevated or any call fails; the caller then uses RunWithCurrentPrivileges.
        /// </summary>
        public static bool RunAsDesktopUser(string exe, string args)
        {
            if (!IsElevated())
            {
                Logger.Log("[ProcessStarter] Not elevated, desktop user token is not used");
                return false;
            }

            var shellProcess = IntPtr.Zero;
            var shellToken = IntPtr.Zero;
            var primaryToken = IntPtr.Zero;
            try
            {
                // lets an administrator assign the primary token (as Windows' own samples do); failure is not fatal
                EnablePrivilege(SeIncreaseQuotaName);

                var shellWindow = GetShellWindow();
                if (shellWindow == IntPtr.Zero)
                {
                    Logger.LogWarn("[ProcessStarter] No desktop shell window");
                    return false;
                }

                GetWindowThreadProcessId(shellWindow, out var shellProcessId);
                if (shellProcessId == 0)
                {
                    return Fail(nameof(GetWindowThreadProcessId));
                }

                shellProcess = OpenProcess(ProcessQueryInformation, false, shellProcessId);
                if (shellProcess == IntPtr.Zero)
                {
                    return Fail(nameof(OpenProcess));
                }

                if (!OpenProcessToken(shellProcess, TokenDuplicate, out shellToken))
                {
                    return Fail(nameof(OpenProcessToken));
                }

                const uint tokenRights = TokenQuery | TokenAssignPrimary | TokenDuplicate | TokenAdjustDefault | TokenAdjustSessionId;
                if (!DuplicateTokenEx(shellToken, tokenRights, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                {
                    return Fail(nameof(DuplicateTokenEx));
                }

                var startupInfo = new StartupInfo { cb = Marshal.SizeOf(typeof(StartupInfo)) };
                var commandLine = $"\"{exe}\" {args}";
                if (!CreateProcessWithTokenW(primaryToken, 0, exe, new StringBuilder(commandLine), 0, IntPtr.Zero,
                        Path.GetDirectoryName(exe), ref startupInfo, out var processInformation))
                {
                    return Fail(nameof(CreateProcessWithTokenW));
                }

                CloseHandle(processInformation.hProcess);
                CloseHandle(processInformation.hThread);

                Logger.Log($"[ProcessStarter] Started as desktop user: {commandLine}, pid {processInformation.dwProcessId}");
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError($"[ProcessStarter - RunAsDesktopUser] {e}");
                return false;
            }
            finally
            {
                if (primaryToken != IntPtr.Zero) CloseHandle(primaryToken);
                if (shellToken != IntPtr.Zero) CloseHandle(shellToken);
                if (shellProcess != IntPtr.Zero) CloseHandle(shellProcess);
            }
        }

        /// <summary>
        /// Starts workDir\fileName with this process's rights.
        /// </summary>
        public static void RunWithCurrentPrivileges(string workDir, string fileName, string args)
        {
            var startInfo = new ProcessStartInfo
            {
                WorkingDirectory = workDir,
                FileName = Path.Combine(workDir, fileName),
                Arguments = args,
                UseShellExecute = false
            };

            Logger.Log($"[ProcessStarter] Start with current privileges: {startInfo.FileName} {args}");
            Process.Start(startInfo);
        }

        private static bool IsElevated()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private static bool Fail(string function)
        {
            var error = Marshal.GetLastWin32Error();
            Logger.LogWarn($"[ProcessStarter] {function} failed: {error} {new Win32Exception(error).Message}");
            return false;
        }

        private static void EnablePrivilege(string privilege)
        {
            if (!OpenProcessToken(GetCurrentProcess(), TokenAdjustPrivileges | TokenQuery, out var token))
            {
                Fail(nameof(OpenProcessToken));
                return;
            }

            try
            {
                if (!LookupPrivilegeValue(null, privilege, out var luid))
                {
                    Fail(nameof(LookupPrivilegeValue));
                    return;
                }

                var privileges = new TokenPrivileges
                {
                    PrivilegeCount = 1,
                    Luid = luid,
                    Attributes = SePrivilegeEnabled
                };

                if (!AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero))
                {
                    Fail(nameof(AdjustTokenPrivileges));
                }
            }
            finally
            {
                CloseHandle(token);
            }
        }

        #region Interop

        private const string SeIncreaseQuotaName = "SeIncreaseQuotaPrivilege";
        private const uint SePrivilegeEnabled = 0x00000002;

        private const uint ProcessQueryInformation = 0x0400;

        private const uint TokenAssignPrimary = 0x0001;
        private const uint TokenDuplicate = 0x0002;
        private const uint TokenQuery = 0x0008;
        private const uint TokenAdjustPrivileges = 0x0020;
        private const uint TokenAdjustDefault = 0x0080;
        private const uint TokenAdjustSessionId = 0x0100;

        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct StartupInfo
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessInformation
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Luid
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TokenPrivileges
        {
            public uint PrivilegeCount;
            public Luid Luid;
            public uint Attributes;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetShellWindow();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr phNewToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, out Luid lpLuid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState,
            int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessWithTokenW(IntPtr hToken, int dwLogonFlags, string lpApplicationName,
            StringBuilder lpCommandLine, int dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
            ref StartupInfo lpStartupInfo, out ProcessInformation lpProcessInformation);

        #endregion
    }
}
