using System;
using System.IO;
using System.Reflection;
using ApiStub;
using SetupWPF.Model.Steps;
using Xunit;

// The program keeps process-wide state (App singletons, StepsQueue.IsAbort, Payload, Localizer, the registry):
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SetupWPF.Tests
{
    /// <summary>
    /// Shared by the tests: the API stub on 127.0.0.1 and the settings (environment variables read by
    /// ResourcesConfig, inherited by child processes) that point the program at it; temporary folders.
    /// </summary>
    public static class TestEnvironment
    {
        private static readonly Lazy<ApiStubServer> LazyStub = new Lazy<ApiStubServer>(StartStub);

        public static ApiStubServer Stub => LazyStub.Value;

        public static string NewTempFolder(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), "setupwpf-tests", $"{name}-{Guid.NewGuid():N}");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// StepsQueue.Cancel holds for the rest of the process, as in the program; a test that cancels undoes it.
        /// </summary>
        public static void ResetCancel()
        {
            typeof(StepsQueue).GetField("_isAbort", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        private static ApiStubServer StartStub()
        {
            var stub = new ApiStubServer(NewTempFolder("stub")).Start();
            Environment.SetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL", stub.BaseUrl);
            Environment.SetEnvironmentVariable("SETUPWPF_COLLECTOR_API_URL", stub.BaseUrl);
            Environment.SetEnvironmentVariable("SETUPWPF_ERROR_TRACKING_URL", stub.BaseUrl);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stub.Stop();
            return stub;
        }
    }
}
