/*
 * Plain data object, extending ProcessDto, that carries the installer's choices: the target folder
 * and the previous one, shortcut and autostart flags, license consent, upgrade mode, an error
 * identifier and a restart ban.
 */
using SetupWPF.Model.SystemInfo;
using System;

namespace SetupWPF.Model.Install
{
    public class InstallProcessDto : ProcessDto
    {
        public String InstallFolder { get; set; }
        public String InstallFolderPrevious { get; set; }
        public Boolean CreateApplicationStartMenuShortcut { get; set; }
        public Boolean CreateApplicationDesktopShortcut { get; set; }
        public Boolean LaunchOnWindowsStart { get; set; }
        public Boolean LicenseIsConfirmed { get; set; }
        public Boolean IsUpgradeMode { get; set; }
        public String ErrorGuid { get; set; }
        public Boolean RestartForbidden { get; set; }
    }
}
