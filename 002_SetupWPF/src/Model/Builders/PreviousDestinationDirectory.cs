/*
 * Previous install location, read from the registry's InstalledFolder once at construction; Path
 * is null when there is no install data or the folder is empty.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;

namespace SetupWPF.Model.Builders
{
    public class PreviousDestinationDirectory : IDestinationDirectory
    {
        public PreviousDestinationDirectory()
        {
            // Read once, so later registry changes are not reflected in Path.
            Path = GetRoot();
        }

        public string Path { get; private set; }

        public string GetRoot()
        {
            var windowsRegistry = App.Get<WindowsRegistry>();

            var installSettings = windowsRegistry.InstallData;

            var directory = installSettings?.InstalledFolder;

            if (!string.IsNullOrEmpty(directory))
                return directory;

            return null;
        }
    }
}
