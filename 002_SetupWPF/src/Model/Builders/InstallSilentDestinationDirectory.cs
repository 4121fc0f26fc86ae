/*
 * Builds the install path from the folder given on the command line, or a default folder, with the
 * product name appended. Path is computed afresh on each read.
 */
using System;
using System.Linq;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Properties;

namespace SetupWPF.Model.Builders
{
    public class InstallSilentDestinationDirectory : IDestinationDirectory
    {
        private readonly OsInfo _os = App.Get<OsInfo>();
        private readonly CommandLineArgs _args = App.Get<CommandLineArgs>();

        public string Path
        {
            get
            {
                return System.IO.Path.Combine(GetDestination(), Resources.ProductName);
            }
        }

        private string GetDestination()
        {
            // The default applies only when the argument lookup returns null.
            return _args.GetInstallFolderFromArgsLine() ?? GetDefaultDestination();
        }

        private string GetDefaultDestination()
        {
            // On a 32-bit OS whose version string contains "7", the default is Program Files;
            // otherwise it is local application data.
            if (_os.Version.Contains("7") && !Environment.Is64BitOperatingSystem)
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
    }
}
