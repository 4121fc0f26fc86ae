/*
 * Packs the three directories and three flags into an InstallationProcessDto for the step creator.
 * The flags come from the version manager, the command line and the registry.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Dtos;

namespace SetupWPF.Model.Builders
{
    public class ProcessDtoBuilder : IProcessDtoBuilder
    {
        /// <summary>
        /// Resolved from the container when the builder is constructed.
        /// </summary>
        private readonly AppVersionManager _versionManager = App.Get<AppVersionManager>();
        private readonly CommandLineArgs _commandLineArgs = App.Get<CommandLineArgs>();
        private readonly WindowsRegistry _windowsRegistry = App.Get<WindowsRegistry>();

        protected readonly IDestinationDirectory Destination;
        protected readonly IDestinationDirectory Previous;
        protected readonly IDestinationDirectory TempPath;

        public ProcessDtoBuilder(IDestinationDirectory destination, IDestinationDirectory previous, IDestinationDirectory temp)
        {
            Destination = destination;
            Previous = previous;
            TempPath = temp;
        }

        /// <summary>
        /// Each call reads the flags afresh, but reuses the same directory objects.
        /// </summary>
        public InstallationProcessDto Build()
        {
            return new InstallationProcessDto
            {
                Destination = Destination,
                DestinationPrev = Previous,
                TempPath = TempPath,
                IsUpgradeModeWithUI = _versionManager.IsUpgradeMode(),
                SkipShortcutCreation = _commandLineArgs.HasStoreSwitch(),
                IsMigratedBraredexPlay = _windowsRegistry.IsMigratedBraredexPlay()
            };
        }
    }
}
