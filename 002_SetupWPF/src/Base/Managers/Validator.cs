using System;
using System.IO;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    public class Validator
    {
        /// <summary>
        /// On 32-bit Windows 7 the setup installs under Program Files (see InstallDestinationDirectory),
        /// so only a path there is accepted; elsewhere every path passes.
        /// </summary>
        public bool IsWin7x32PathValid(string path)
        {
            if (!App.Get<OsInfo>().Version.Contains("7") || Environment.Is64BitOperatingSystem)
            {
                return true;
            }

            try
            {
                var programFiles = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                    .TrimEnd(Path.DirectorySeparatorChar);
                var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);

                return fullPath.Equals(programFiles, StringComparison.OrdinalIgnoreCase)
                    || fullPath.StartsWith(programFiles + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[Validator] {path}: {e.Message}");
                return false;
            }
        }
    }
}
