using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SetupWPF.Analytics;
using SetupWPF.Analytics.Mappers;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Commands;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.GoogleAnalitics;
using SetupWPF.Model.Payloads;
using SetupWPF.Properties;
using Xunit;

namespace SetupWPF.Tests
{
    // Jobs 12 (error reporting), 13 (analytics events and installer logs) and 14 (device identifier).
    public class ErrorAnalyticsDeviceTests : SavedProgramState
    {
        private static string DeviceId => App.Get<DeviceManager>().GetIdentifier();

        private static JObject LastBody(string path) => (JObject)TestEnvironment.Stub.ReceivedAt(path).Last().BodyJson();

        private static int Count(string path) => TestEnvironment.Stub.ReceivedAt(path).Count;

        // Under Mono ErrorBuilder cannot read the memory status (kernel32) and sends its fallback error: only the fields
        // both paths share are asserted.
        [Fact]
        public void TrackError_PostsTheErrorFormWithTheLogAndReturnsItsGuid()
        {
            var marker = "marker-" + Guid.NewGuid();
            Logger.Log(marker);

            var guid = App.Get<ErrorTracker>().Track(new InvalidOperationException("boom").AsError().Fatal());

            var request = TestEnvironment.Stub.ReceivedAt("api/error/form/track").Last();
            Assert.Equal(200, request.StatusCode);
            Assert.Equal(guid, request.Form["Id"]);
            Assert.Equal("True", request.Form["IsFatal"]);
            Assert.Equal("8.6.0", request.Form["Version"]);
            Assert.Equal(DeviceId, request.Form["DeviceId"]);
            Assert.Contains(marker, Encoding.UTF8.GetString(request.Files["File"].Content));
        }

        [Fact]
        public void Analytics_PostEventsInstallerLogsAndGaEvents()
        {
            Payload.Load(null);
            var collector = new CollectorApi();

            collector.Send(EventName.StartInstall, "{\"a\":1}");
            var simple = LastBody("api/event");
            Assert.Equal("StartInstall", (string)simple["eventName"]);
            Assert.Equal("{\"a\":1}", (string)simple["data"]);
            Assert.Equal(DeviceId, (string)simple["deviceId"]);
            Assert.Equal("8.6.0", (string)simple["version"]);

            collector.Send(new CollectorApi.EventParameters
            {
                EventName = EventName.InstallClose, Category = "Installer", Action = "Close", Label = "Download",
                AnalyticalCustomData = JObject.Parse("{\"k\":\"v\"}")
            });
            var detailed = LastBody("api/event");
            Assert.Equal("InstallClose", (string)detailed["eventName"]);
            Assert.Equal("Installer|Close|Download|v", string.Join("|", detailed["category"], detailed["action"],
                detailed["label"], detailed["analyticalCustomData"]["k"]));

            var log = InstallerLogDto.CreateDefault();
            log.Type = LogType.AppUninstall;
            log.UpdateType = UpdateType.ForceUpdate;
            log.UninstallType = UninstallType.CleanData;
            log.Marketing = new TrafficSource { Source = "google", Campaign = "spring" }.ToMarketingDataDto();
            new InstallerLogsApi().Send(log);
            var logBody = LastBody("api/installer/log");
            Assert.Equal("AppUninstall|ForceUpdate|CleanData|google|spring", string.Join("|", logBody["type"],
                logBody["updateType"], logBody["uninstallType"], logBody["marketing"]["source"], logBody["marketing"]["campaign"]));
            Assert.Equal(DeviceId, (string)logBody["deviceId"]);

            new GAEvent().WithCategory("Installer").WithAction(GAEvents.Action.Installer).WithLabel(GAEvents.Label.AbortDownloading).Send();
            var ga = LastBody("api/ga/event");
            Assert.Equal("Installer|Installer|AbortDownloading", string.Join("|", ga["EventCategory"], ga["EventAction"], ga["EventLabel"]));
        }

        [Fact]
        public void Analytics_WithPayload_UseItsHostsAndGaClientId()
        {
            var collectorUrl = Environment.GetEnvironmentVariable("SETUPWPF_COLLECTOR_API_URL");
            var desktopUrl = Environment.GetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL");
            var closed = ClosedPortUrl();
            var host = TestEnvironment.Stub.BaseUrl;
            Payload.Load($"{{\"CollectorApiUrl\":\"{host}\",\"DesktopApiUrl\":\"{host}\",\"GoogleAnalyticsUUID\":[\"ga-7\"]}}");
            var before = new[] { Count("api/event"), Count("api/installer/log"), Count("api/ga/event") };
            Environment.SetEnvironmentVariable("SETUPWPF_COLLECTOR_API_URL", closed);
            Environment.SetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL", closed);
            try
            {
                new CollectorApi().Send(EventName.InstallChange);
                new InstallerLogsApi().Send(InstallerLogDto.CreateDefault());
                new GAEvent().WithCategory("Installer").Send();
            }
            finally
            {
                Environment.SetEnvironmentVariable("SETUPWPF_COLLECTOR_API_URL", collectorUrl);
                Environment.SetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL", desktopUrl);
            }

            Assert.Equal(before.Select(x => x + 1), new[] { Count("api/event"), Count("api/installer/log"), Count("api/ga/event") });
            Assert.Equal("ga-7", (string)LastBody("api/ga/event")["ClientId"]);
        }

        [Fact]
        public void DeviceIdentifier_IsStoredEncryptedStableAndSentAsPlayhid()
        {
            using (var key = Registry.Users.OpenSubKey(Resources.RegistryPlayhidPath, true))
            {
                key?.DeleteValue(Resources.RegistryIdentifierKey, false);
            }

            var id = App.Get<DeviceManager>().GetIdentifier();

            Assert.Equal(id, App.Get<DeviceManager>().GetIdentifier());
            using (var key = Registry.Users.OpenSubKey(Resources.RegistryPlayhidPath))
            {
                Assert.Equal(id, key.GetValue(Resources.RegistryIdentifierKey));
            }
            Assert.Equal(0, Convert.FromBase64String(id).Length % 16); // AES blocks, not the plain hash and Guid
            new GetVersionCmd("0.0", "0").Execute();
            var request = TestEnvironment.Stub.ReceivedAt("api/release/0.0/0").Last();
            Assert.Equal(id, request.Headers["playhid"]);
            Assert.Equal("windows", request.Headers["platform"]);
        }
    }
}
