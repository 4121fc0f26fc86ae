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
        private readonly CommandLineArgs Args = App.Get<CommandLineArgs>();

        public string Path
        {
            get
            {                
                var root = GetDestination();
                var path = System.IO.Path.Combine(root, Resources.ProductName);
                return path;
            }
        }

        private string GetDestination()
        {
            return Args.GetInstallFolderFromArgsLine() ?? GetDefaultDestination();
        }

        private string GetDefaultDestination()
        {
            if (_os.Version.Contains("7") && !Environment.Is64BitOperatingSystem)
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
    }
}
