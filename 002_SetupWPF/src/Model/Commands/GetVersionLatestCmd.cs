/*
 * Works like GetVersionCmd, but the path starts with api/release/latest and asks for the newest
 * release info.
 */
using SetupWPF.Model.Install.Update;

namespace SetupWPF.Model.Commands
{
    public class GetVersionLatestCmd : DesktopApiCmd<AppVersionInfoDto>
    {
        public GetVersionLatestCmd(string version, string buildVersion)
            : base($"api/release/latest/{version}/{buildVersion}") {}
    }
}
