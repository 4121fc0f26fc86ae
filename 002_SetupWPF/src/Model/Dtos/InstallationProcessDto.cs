/*
 * Carries an install run's choices between steps: target, previous and temporary folders, an
 * optional uninstall mode, and three flags.
 */
using SetupWPF.Model.Builders;
using SetupWPF.Model.UnInstall;

namespace SetupWPF.Model.Dtos
{
    public class InstallationProcessDto
    {
        public IDestinationDirectory Destination;
        public IDestinationDirectory DestinationPrev;
        public IDestinationDirectory TempPath;
        public UninstallMode? UninstallMode;
        
        public bool IsUpgradeModeWithUI;
        public bool SkipShortcutCreation;
        public bool IsMigratedBraredexPlay;
    }
}
