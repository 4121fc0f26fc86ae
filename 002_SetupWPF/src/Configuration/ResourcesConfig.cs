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

        public static string GetVersion() => Version;

        public static string GetBuildVersion() => BuildVersion;

        public static string GetDesktopApiUrl() => DesktopApiUrl;        

        public static string GetCollectorApiUrl() => CollectorApiUrl;

        public static string GetErrorTrackingServiceUrl() => ErrorTrackingServiceUrl;
    }
}
