using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SetupWPF.Base.UwpSocket;
using SetupWPF.Model.Localization;
using SetupWPF.Properties;
using Xunit;

namespace SetupWPF.Tests
{
    /// <summary>
    /// The headless launches (jobs 3, 4, 6, 15, 16) as the program joins them: a child process, SetupWPF.LaunchHost (the
    /// tests' stand-in for Burn), runs BootstrapperEngine.Run with a real command line and prints the Burn calls
    /// ("ENGINE Plan Uninstall", "QUIT 0"). It inherits the stub's settings; its LocalApplicationData (the log, default
    /// folders) and temp folder are this test's (XDG_DATA_HOME, TMPDIR).
    /// </summary>
    public class HeadlessLaunchTests : SavedProgramState
    {
        private const string LogName = "BraredexPlay.log";

        // CodeBase: xunit may run a shadow copy of the test assembly, without the host's neighbours
        private static readonly string HostExe = new Uri(typeof(LaunchHost.Program).Assembly.CodeBase).LocalPath;

        private readonly string _localAppData;
        private readonly string _temp;
        private readonly string _cleanRoom;
        private readonly string _releases = Path.Combine(TestEnvironment.Stub.DataDir, "releases.json");
        private readonly string _savedReleases;
        private readonly List<string> _stubFiles = new List<string>();
        private readonly List<string> _machineKeys = new List<string>();
        private readonly StringBuilder _output = new StringBuilder();
        private Process _child;

        public HeadlessLaunchTests()
        {
            _localAppData = NewFolder("localappdata");
            _temp = NewFolder("temp");
            _cleanRoom = NewFolder("cleanroom");
            _savedReleases = File.Exists(_releases) ? File.ReadAllText(_releases) : null;
            // SavedProgramState puts the HKCU copy back; without it no old install data gets migrated
            Registry.CurrentUser.DeleteSubKeyTree(Resources.RegistryInstallKey, false);
        }

        public override void Dispose()
        {
            if (_child != null && !_child.HasExited)
            {
                _child.Kill();
                _child.WaitForExit();
            }

            foreach (var key in _machineKeys)
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }

            _stubFiles.ForEach(File.Delete);
            if (_savedReleases == null)
            {
                File.Delete(_releases);
            }
            else
            {
                File.WriteAllText(_releases, _savedReleases);
            }

            base.Dispose();
        }

        // Job 16: GetLaunchType reads the process's own command line; job 15: only the background update logs
        // beside the UWP clean room (-burn.clean.room=), every other launch in LocalApplicationData.
        [Theory]
        [InlineData("", "Install", false)]
        [InlineData("-silent", "InstallSilent", false)]
        [InlineData("-background-update", "BackgroundUpdate", true)]
        [InlineData("/uninstall", "Remove", false)]
        [InlineData("-uninstall -quiet", "UninstallQuiet", false)]
        public void SwitchesPickTheLaunchTypeAndTheLogFolder(string switches, string launchType, bool logsInCleanRoom)
        {
            WriteReleases(); // no release: no launch gets far
            var log = Path.Combine(logsInCleanRoom ? _cleanRoom : _localAppData, LogName);
            var otherLog = Path.Combine(logsInCleanRoom ? _localAppData : _cleanRoom, LogName);

            Launch(switches.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Concat(new[] { "-burn.clean.room=" + Path.Combine(_cleanRoom, "BraredexPlayUwp.exe") }).ToArray());

            Assert.True(WaitFor(() => ReadLog(log).Contains($"-> Strategy: {launchType} \n"), 30), Output + ReadLog(log));
            Assert.False(File.Exists(otherLog));
        }

        // Job 6: Burn's "-uninstall -quiet" removes only the bundle's registration: Plan(Uninstall) and Apply after
        // Detect, then Quit(0); files and install settings stay.
        [Fact]
        public void QuietUninstallRunsBurnUninstallOnlyAndQuitsWithZero()
        {
            var folder = NewFolder("installed");
            var file = Path.Combine(folder, "8.6.0-0.0.1", "app.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "x");
            SetInstallData(folder, "8.6.0", "0.0.1");

            Launch("-uninstall", "-quiet");

            Assert.True(_child.WaitForExit(60000), Output);
            _child.WaitForExit();
            Assert.Equal(0, _child.ExitCode);
            var calls = Output.Split('\n').Where(x => x.StartsWith("ENGINE") || x.StartsWith("QUIT")).Select(x => x.Trim());
            Assert.Equal(new[] { "ENGINE Detect", "ENGINE Plan Uninstall", "ENGINE Apply", "QUIT 0" }, calls);
            Assert.True(File.Exists(file));
            Assert.Equal(folder, InstallValue(Resources.RegistryInstallFolderKey));
        }

        // Job 3: -silent -installFolder= -socket=: the bundle lands in the version folder under <folder>\BraredexPlay,
        // the settings are saved, Burn registers the bundle and the UWP app gets the progress. Then the service step
        // (Windows-only) fails: InstallSilentStrategy sends -1 with the error to the socket and exits with 1.
        [Fact]
        public void SilentInstallUnpacksSavesSettingsReportsProgressAndExitsOnTheFirstStepError()
        {
            SetRuntimesInstalled();
            var root = ServeSilentRelease(withService: true);
            var destination = Path.Combine(root, Resources.ProductName);

            using (var uwp = new UwpApp())
            {
                Launch("-silent", "-installFolder=" + root, "-socket=127.0.0.1:" + uwp.Port);

                Assert.True(_child.WaitForExit(90000), Output);
                _child.WaitForExit();
                Assert.Equal(1, _child.ExitCode);
                Assert.True(File.Exists(Path.Combine(destination, "BraredexPlay.exe")));
                Assert.True(File.Exists(Path.Combine(destination, "8.6.0-0.0.1", "core.dll")));
                Assert.False(Directory.Exists(Path.Combine(destination, "app")));
                Assert.Equal(destination, InstallValue(Resources.RegistryInstallFolderKey));
                Assert.Equal("8.6.0", InstallValue(Resources.RegistryInstalledVersionKey));
                Assert.Equal("0.0.1", InstallValue(Resources.RegistryInstalledBuildVersionKey));
                using (var copy = Registry.CurrentUser.OpenSubKey(Resources.RegistryInstallKey))
                {
                    Assert.Equal(destination, copy?.GetValue(Resources.RegistryInstallFolderKey));
                }

                Assert.Contains("ENGINE Plan Install", Output);

                var messages = uwp.Received(10);
                Assert.All(messages, x => Assert.Equal(UwpOperationType.SendProgress, (int)x["TypeId"]));
                var progress = messages.Select(x => JObject.Parse((string)x["Message"])).ToList();
                Assert.Contains(progress, x => (int)x["Progress"] == 30); // download done
                Assert.Contains(progress, x => (int)x["Progress"] == 80); // unzip done
                Assert.Equal(-1, (int)progress.Last()["Progress"]);
                Assert.Contains("InstallAndRunServiceStep", (string)progress.Last()["Text"]);
            }
        }

        // Job 3's socket to the UWP app: a length that comes in pieces is read whole, and when the app closes the
        // connection the setup connects again.
        [Fact]
        public void UwpSocketReadsALengthSentInPiecesAndConnectsAgainWhenTheAppCloses()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var received = new BlockingCollection<UwpMessage>();
                var client = new UwpSocketClient();
                client.MessageReceived += received.Add;
                client.Init("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                client.Start();

                using (var app = listener.AcceptSocket())
                {
                    var data = Encoding.Unicode.GetBytes(new JObject { ["TypeId"] = UwpOperationType.Interrupt, ["Message"] = null }.ToString());
                    var message = BitConverter.GetBytes((long)data.Length).Concat(data).ToArray();
                    app.Send(message, 0, 4, SocketFlags.None);
                    Thread.Sleep(6000); // the client starts reading five seconds after it connected
                    app.Send(message, 4, message.Length - 4, SocketFlags.None);

                    Assert.True(received.TryTake(out var first, 5000));
                    Assert.Equal(UwpOperationType.Interrupt, first.TypeId);
                }

                Assert.True(WaitFor(listener.Pending, 15));
            }
            finally
            {
                listener.Stop();
            }
        }

        // Job 3, the UWP app's Interrupt while the install runs (here it waits in the .NET 6 step, which retries a
        // download that cannot succeed): queue cancelled, temp files and settings removed, Burn uninstall, exit 1.
        [Fact]
        public void SilentInstallInterruptedByTheUwpAppCleansUpAndExitsWithOne()
        {
            var root = ServeSilentRelease(withService: false);
            var log = Path.Combine(_localAppData, LogName);

            using (var uwp = new UwpApp())
            {
                Launch("-silent", "-installFolder=" + root, "-socket=127.0.0.1:" + uwp.Port);
                Assert.True(WaitFor(() => ReadLog(log).Contains("StepsQueue: InstallNet6RuntimeStep"), 60), Output + ReadLog(log));
                Assert.NotNull(InstallValue(Resources.RegistryInstallFolderKey));

                uwp.Send(UwpOperationType.Interrupt);

                Assert.True(_child.WaitForExit(60000), Output + ReadLog(log));
                _child.WaitForExit();
                Assert.Equal(1, _child.ExitCode);
                Assert.Contains("ENGINE Plan Uninstall", Output);
                Assert.DoesNotContain("StepsQueue: InstallAndRunServiceStep", ReadLog(log));
                Assert.Null(InstallValue(Resources.RegistryInstallFolderKey));
                Assert.False(File.Exists(Path.Combine(_temp, Resources.ProductName, "BraredexPlaySetup.bundle")));
            }
        }

        // Job 4 (and 15): -background-update with a partial latest release: the installed version is duplicated, the
        // bundle unpacked over it, the files it marks deleted removed, the result named by the new version; versions
        // beyond the newest two removed; Shutdown(0) → Quit(0); the log is beside the UWP clean room.
        [Fact]
        public void BackgroundUpdateAppliesAPartialBundleOverThePreviousVersion()
        {
            SetRuntimesInstalled();
            var folder = NewFolder("installed");
            var previous = Path.Combine(folder, "8.6.0-0.0.1");
            Directory.CreateDirectory(Path.Combine(previous, "lib"));
            Directory.CreateDirectory(Path.Combine(folder, "8.5.0-0.0.1"));
            File.WriteAllText(Path.Combine(previous, "keep.dll"), "keep");
            File.WriteAllText(Path.Combine(previous, "changed.txt"), "old");
            File.WriteAllText(Path.Combine(previous, "dropped.dll"), "dropped");
            File.WriteAllText(Path.Combine(previous, "lib", "dropped.dll"), "dropped");
            SetInstallData(folder, "8.6.0", "0.0.1");
            // InitializeGameThemeContentStep loads the installer themes of the setup's version and language
            ServeFile(Path.Combine("installer", "8.6.0", "en.json"),
                "{\"children\":[{\"widgets\":[{\"model\":{\"repeaters\":{\"installerThemes\":[{\"template_options\":{}}]}}}]}]}");
            WriteReleases(Release("8.6.0", "Full", "none.zip"), Release("8.7.0", "Partial", ServeBundle("partial.zip",
                "app/changed.txt", "new",
                "app/added.dll", "added",
                "deleted-files.txt", "app\\dropped.dll\r\napp\\lib\r\n")));

            Launch("-background-update", "-burn.clean.room=" + Path.Combine(_cleanRoom, "BraredexPlayUwp.exe"));

            Assert.True(_child.WaitForExit(120000), Output);
            _child.WaitForExit();
            var log = ReadLog(Path.Combine(_cleanRoom, LogName));
            Assert.True(_child.ExitCode == 0, Output + log);
            Assert.Contains("QUIT 0", Output);
            var updated = Path.Combine(folder, "8.7.0-0.0.1");
            Assert.Equal("keep", File.ReadAllText(Path.Combine(updated, "keep.dll")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(updated, "changed.txt")));
            Assert.True(File.Exists(Path.Combine(updated, "added.dll")));
            Assert.False(File.Exists(Path.Combine(updated, "dropped.dll")));
            Assert.False(Directory.Exists(Path.Combine(updated, "lib")));
            Assert.False(File.Exists(Path.Combine(folder, "deleted-files.txt")));
            Assert.False(Directory.Exists(Path.Combine(folder, "app")));
            Assert.True(File.Exists(Path.Combine(previous, "dropped.dll")));
            Assert.False(Directory.Exists(Path.Combine(folder, "8.5.0-0.0.1")));
            Assert.Contains("BackgroundUpdateStrategy run", log);
            Assert.False(File.Exists(Path.Combine(_localAppData, LogName)));
        }

        private string Output
        {
            get
            {
                lock (_output)
                {
                    return _output.ToString();
                }
            }
        }

        private void Launch(params string[] args)
        {
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { HostExe }.Concat(args).Select(x => $"\"{x}\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = _temp
            };
            info.EnvironmentVariables["XDG_DATA_HOME"] = _localAppData;
            info.EnvironmentVariables["TMPDIR"] = _temp;

            _child = new Process { StartInfo = info };
            DataReceivedEventHandler collect = (s, e) =>
            {
                lock (_output)
                {
                    _output.Append(e.Data).Append('\n');
                }
            };
            _child.OutputDataReceived += collect;
            _child.ErrorDataReceived += collect;
            _child.Start();
            _child.BeginOutputReadLine();
            _child.BeginErrorReadLine();
        }

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }

                Thread.Sleep(200);
            }

            return true;
        }

        private static string ReadLog(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        // As SaveInstallSettingsRegistryStep writes it.
        private static void SetInstallData(string folder, string version, string buildVersion)
        {
            SetInstallValue(Resources.RegistryInstallFolderKey, folder);
            SetInstallValue(Resources.RegistryInstalledVersionKey, version);
            SetInstallValue(Resources.RegistryInstalledBuildVersionKey, buildVersion);
            SetInstallValue(Resources.RegistryLanguageKey, (int)Language.EN);
        }

        private static string InstallValue(string name)
        {
            using (var key = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey))
            {
                return key?.GetValue(name)?.ToString();
            }
        }

        // The machine has the .NET 6.0.10 desktop runtime and .NET Framework 4.8, as InstallNet6RuntimeStep and
        // UpdateFrameworkVersionStep look them up (otherwise both try the CDN and fail).
        private void SetRuntimesInstalled()
        {
            var dotnet = NewFolder("dotnet");
            // the step's relative path "shared\Microsoft.WindowsDesktop.App" is one folder name on Linux
            Directory.CreateDirectory(Path.Combine(dotnet, "shared\\Microsoft.WindowsDesktop.App", "6.0.10"));
            SetMachineValues(@"SOFTWARE\dotnet\Setup\InstalledVersions\x64\sharedhost", "Version", "6.0.10", "Path", dotnet);
            SetMachineValues(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", 528040);
        }

        private void SetMachineValues(string path, params object[] namesAndValues)
        {
            var parts = path.Split('\\');
            for (var i = 1; i <= parts.Length; i++)
            {
                var ancestor = string.Join("\\", parts.Take(i));
                using (var key = Registry.LocalMachine.OpenSubKey(ancestor))
                {
                    if (key == null)
                    {
                        _machineKeys.Add(ancestor); // the first key this test creates; removed in Dispose
                        break;
                    }
                }

                Assert.True(i < parts.Length, path + " exists: this test would overwrite the machine's values");
            }

            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                for (var i = 0; i < namesAndValues.Length; i += 2)
                {
                    key.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                }
            }
        }

        // The release of this setup (8.6.0-0.0.1) with a full bundle; returns the folder given as -installFolder=.
        private string ServeSilentRelease(bool withService)
        {
            var entries = new List<string> { "BraredexPlay.exe", "launcher", "app/core.dll", "core" };
            if (withService)
            {
                entries.AddRange(new[] { "app/Service/" + Resources.BraredexPlayClientServiceExecutable, "service" });
            }

            WriteReleases(Release("8.6.0", "Full", ServeBundle("silent.zip", entries.ToArray())));

            // CommandLineArgs takes only a Windows path (":\"); on Linux that is a plain folder name
            var root = Path.Combine(NewFolder("silent"), "C:\\install");
            Directory.CreateDirectory(root);
            return root;
        }

        private static string Release(string version, string updateType, string link)
        {
            return $"{{\"version\":\"{version}\",\"buildVersion\":\"0.0.1\",\"relevantVersion\":\"{version}\","
                   + $"\"updateType\":\"{updateType}\",\"link\":\"{link}\",\"size\":1}}";
        }

        private void WriteReleases(params string[] releases)
        {
            File.WriteAllText(_releases, "[" + string.Join(",", releases) + "]");
        }

        // A zip under the stub's files/; entries are pairs of path and content.
        private string ServeBundle(string name, params string[] entries)
        {
            var path = ServeFile(Path.Combine("files", name), null);
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                for (var i = 0; i < entries.Length; i += 2)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                    {
                        writer.Write(entries[i + 1]);
                    }
                }
            }

            return name;
        }

        private string ServeFile(string relativePath, string content)
        {
            var path = Path.Combine(TestEnvironment.Stub.DataDir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            if (content != null)
            {
                File.WriteAllText(path, content);
            }

            _stubFiles.Add(path);
            return path;
        }

        /// <summary>
        /// The UWP app's end of the socket (UwpSocketClient's format): an 8-byte length, then a UTF-16 UwpMessage JSON.
        /// </summary>
        private sealed class UwpApp : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<JObject> _messages = new List<JObject>();
            private readonly Thread _reader;
            private volatile Socket _socket;

            public UwpApp()
            {
                _listener.Start();
                _reader = new Thread(Read) { IsBackground = true };
                _reader.Start();
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            // Everything received until the child closed the connection.
            public IList<JObject> Received(int seconds)
            {
                Assert.True(_reader.Join(seconds * 1000));
                lock (_messages)
                {
                    return _messages.ToList();
                }
            }

            public void Send(int typeId)
            {
                Assert.True(WaitFor(() => _socket != null, 30));
                var data = Encoding.Unicode.GetBytes(new JObject { ["TypeId"] = typeId, ["Message"] = null }.ToString());
                _socket.Send(BitConverter.GetBytes((long)data.Length).Concat(data).ToArray());
            }

            public void Dispose()
            {
                _socket?.Close();
                _listener.Stop();
            }

            private void Read()
            {
                try
                {
                    _socket = _listener.AcceptSocket();
                    using (var stream = new NetworkStream(_socket))
                    {
                        var length = new byte[8];
                        while (ReadFull(stream, length))
                        {
                            var data = new byte[BitConverter.ToInt64(length, 0)];
                            if (!ReadFull(stream, data))
                            {
                                return;
                            }

                            lock (_messages)
                            {
                                _messages.Add(JObject.Parse(Encoding.Unicode.GetString(data)));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // closed by Dispose
                }
            }

            private static bool ReadFull(Stream stream, byte[] buffer)
            {
                for (var done = 0; done < buffer.Length;)
                {
                    var count = stream.Read(buffer, done, buffer.Length - done);
                    if (count == 0)
                    {
                        return false;
                    }

                    done += count;
                }

                return true;
            }
        }
    }
}
