/*
 * Requests release info for an exact version and build at api/release/{version}/{build}, as an
 * AppVersionInfoDto.
 */
using SetupWPF.Model.Install.Update;

namespace SetupWPF.Model.Commands
{
    public class GetVersionCmd : DesktopApiCmd<AppVersionInfoDto>
    {
        public GetVersionCmd(string version, string buildVersion)
            : base($"api/release/{version}/{buildVersion}") {}
    }
}
