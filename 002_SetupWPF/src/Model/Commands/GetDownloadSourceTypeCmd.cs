/*
 * Requests the download source type, with a 5000 ms timeout instead of the default 15000.
 */
using SetupWPF.Model.Games.Source;

namespace SetupWPF.Model.Commands
{
    public class GetDownloadSourceTypeCmd : DesktopApiCmd<DownloadSource>
    {
        public GetDownloadSourceTypeCmd() : base("api/tracker/sourcetype", 5000) {}
    }
}
