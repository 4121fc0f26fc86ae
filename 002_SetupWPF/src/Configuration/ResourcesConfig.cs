/*
 * Holds the version strings and service base URLs; each URL getter can be redirected by an
 * environment variable.
 */
namespace SetupWPF.Configuration
{
    public class ResourcesConfig
    {
        private const string Version = "8.6.0";
        private const string BuildVersion = "0.0.1";

        public static string BundleLink;

        private const string DesktopApiUrl = "https://desktop-api.example";        
        private const string CollectorApiUrl = "https://collector-api.example";
        private const string ErrorTrackingServiceUrl = "http://errors-api.example";

        /// <summary>
        /// Together with GetBuildVersion, this supplies the "8.6.0-0.0.1" prefix on every log line.
        /// </summary>
        public static string GetVersion() => Version;

        public static string GetBuildVersion() => BuildVersion;

        // The SETUPWPF_*_URL environment variables point the hosts elsewhere (tests use a local stub).
        public static string GetDesktopApiUrl() => System.Environment.GetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL") ?? DesktopApiUrl;        

        /// <summary>
        /// The ?? operator uses the built-in constant only when the variable is absent, since
        /// GetEnvironmentVariable returns null for an unset name.
        /// </summary>
        public static string GetCollectorApiUrl() => System.Environment.GetEnvironmentVariable("SETUPWPF_COLLECTOR_API_URL") ?? CollectorApiUrl;

        public static string GetErrorTrackingServiceUrl() => System.Environment.GetEnvironmentVariable("SETUPWPF_ERROR_TRACKING_URL") ?? ErrorTrackingServiceUrl;
    }
}
