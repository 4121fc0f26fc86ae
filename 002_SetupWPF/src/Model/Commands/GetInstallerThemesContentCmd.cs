/*
 * Requests the installer Scene at version/language/installer, for example 2.1/en/installer. The
 * language is read at construction, so it must be set first.
 */
using SetupWPF.Configuration;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Commands
{
    public class GetInstallerThemesContentCmd : DesktopApiCmd<Scene>
    {
        public GetInstallerThemesContentCmd()
            : base(
                $"{ResourcesConfig.GetVersion()}/{Localizer.Language.ToString().ToLower()}/installer"
            ){}
    }
}
