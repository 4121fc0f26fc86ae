using SetupWPF.Configuration;
using SetupWPF.Model.Payloads;

namespace SetupWPF.Analytics
{
    // Installer logs go to the desktop API beside its api/exception/log (the payload's host first, as ErrorHandler).
    public class InstallerLogsApi
    {
        public void Send(InstallerLogDto log)
        {
            var apiHost = string.IsNullOrEmpty(Payload.Data?.DesktopApiUrl)
                ? ResourcesConfig.GetDesktopApiUrl()
                : Payload.Data.DesktopApiUrl;

            JsonPost.Send(apiHost, "api/installer/log", log);
        }
    }
}
