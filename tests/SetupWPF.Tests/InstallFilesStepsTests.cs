using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Install.Update;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Properties;
using Xunit;

namespace SetupWPF.Tests
{
    /// <summary>
    /// File rules of the install (jobs 1, 3) and background update (job 4) beyond the end-to-end tests.
    /// </summary>
    public class InstallFilesStepsTests : SavedProgramState
    {
        private readonly string _root;
        private readonly string _destination;

        public InstallFilesStepsTests()
        {
            _root = NewFolder("files");
            _destination = Path.Combine(_root, Resources.ProductName);
            Directory.CreateDirectory(_destination);
        }

        public override void Dispose()
        {
            var standalone = Path.Combine(Path.GetTempPath(), Resources.StandAloneAppsFolder);
            if (Directory.Exists(standalone))
            {
                Directory.Delete(standalone, true);
            }

            base.Dispose();
        }

        private static List<string> Run(IProcessStep step)
        {
            var events = new List<string>();
            step.OnError += (s, e) => events.Add("error");
            step.Finish += (s, e) => events.Add("finish");
            step.Execute();
            return events;
        }

        private static void WriteFile(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        private static void WriteBundle(string path, params string[] namesAndContents)
        {
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                for (var i = 0; i < namesAndContents.Length; i += 2)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(namesAndContents[i]).Open(), new UTF8Encoding(false)))
                    {
                        writer.Write(namesAndContents[i + 1]);
                    }
                }
            }
        }

        private string[] Folders() =>
            Directory.GetDirectories(_destination).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).ToArray();

        // The runtime steps of the installs when the machine lacks the runtimes and their installers cannot be
        // downloaded (the CDN is out of reach here): each reports an error at once, and never a finish.
        [Fact]
        public void RuntimeSteps_ReportAnErrorWhenTheInstallerCannotBeDownloaded()
        {
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\dotnet"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"));
            var steps = new IProcessStep[]
            {
                new InstallNet6RuntimeStep(Path.Combine(_root, "net6.exe")),
                new UpdateFrameworkVersionStep(Path.Combine(_root, "ndp461.exe"))
            };
            var errors = new CountdownEvent(steps.Length);
            var finished = 0;
            foreach (var step in steps)
            {
                step.OnError += (s, e) => errors.Signal();
                step.Finish += (s, e) => Interlocked.Increment(ref finished);
                step.Execute();
            }

            Assert.True(errors.Wait(TimeSpan.FromSeconds(90)));
            Assert.Equal(0, finished);
        }

        // AppVersion compares "{Version}-{BuildVersion}" numerically; other folders are not versions.
        [Fact]
        public void UpdateDuplicatesTheHighestVersion_AndKeepsTheTwoNewest()
        {
            foreach (var name in new[] { "8.10.0-0.0.1", "8.9.0-0.0.10", "8.9.0-0.0.9", "8.4.0-0.0.1", "Cache", "8.9.0", "a-b" })
            {
                WriteFile(Path.Combine(_destination, name, "version.txt"), name);
            }

            Assert.Equal(new[] { "finish" }, Run(new DuplicatePreviousVersionStep(_destination)));
            Assert.Equal("8.10.0-0.0.1", File.ReadAllText(Path.Combine(_destination, RenameToVersionDirectoryStep.BundleContentFolder, "version.txt")));

            Assert.Equal(new[] { "finish" }, Run(new RemoveDeprecatedVersionsStep(_destination)));
            Assert.Equal(new[] { "8.10.0-0.0.1", "8.9.0", "8.9.0-0.0.10", "Cache", "a-b", "app" }, Folders());

            var empty = NewFolder("empty");
            Directory.CreateDirectory(Path.Combine(empty, "Cache"));
            Assert.Equal(new[] { "error", "finish" }, Run(new DuplicatePreviousVersionStep(empty)));
        }

        // A partial bundle's list of dropped files, relative to the install folder.
        [Fact]
        public void FilesMarkedAsDeleted_AreRemoved()
        {
            WriteFile(Path.Combine(_destination, "app", "old.dll"), "old");
            WriteFile(Path.Combine(_destination, "app", "lib", "old.dll"), "old");
            WriteFile(Path.Combine(_destination, "app", "keep.dll"), "keep");
            WriteFile(Path.Combine(_destination, RemoveFilesMarkedAsDeleted.MarkerFileName), string.Join("\r\n",
                "app\\old.dll", "", "app\\lib", "app\\missing.dll"));

            Assert.Equal(new[] { "finish" }, Run(new RemoveFilesMarkedAsDeleted(_destination)));

            Assert.False(File.Exists(Path.Combine(_destination, "app", "old.dll")));
            Assert.False(Directory.Exists(Path.Combine(_destination, "app", "lib")));
            Assert.True(File.Exists(Path.Combine(_destination, "app", "keep.dll")));
            Assert.False(File.Exists(Path.Combine(_destination, RemoveFilesMarkedAsDeleted.MarkerFileName)));
        }

        [Fact]
        public void Unzip_OverwritesAndReportsProgressUpTo100()
        {
            var bundle = Path.Combine(_root, "bundle.zip");
            WriteBundle(bundle, "BraredexPlay.exe", "new exe", "app/", "", "app/core.dll", "new dll");
            WriteFile(Path.Combine(_destination, "BraredexPlay.exe"), "old");
            var step = new UnzipFilesStep(bundle, _destination);
            var progress = new List<double>();
            step.OnProgress += progress.Add;

            Assert.Equal(new[] { "finish" }, Run(step));

            Assert.Equal("new exe", File.ReadAllText(Path.Combine(_destination, "BraredexPlay.exe")));
            Assert.Equal("new dll", File.ReadAllText(Path.Combine(_destination, "app", "core.dll")));
            Assert.Equal(new[] { 0d, 50, 100 }, progress);
        }

        // An unzip error is what sends the install to the antivirus page (job 9).
        [Theory]
        [InlineData("missing")]
        [InlineData("corrupt")]
        public void Unzip_ReportsABundleItCannotUnpack(string bundleKind)
        {
            var bundle = Path.Combine(_root, "bundle.zip");
            if (bundleKind == "corrupt")
            {
                File.WriteAllText(bundle, "<html>not a zip</html>");
            }

            Assert.Equal(new[] { "error", "finish" }, Run(new UnzipFilesStep(bundle, _destination)));
        }

        [Theory]
        [InlineData(true, true, false)]   // same version again: the unpacked content replaces the old folder
        [InlineData(false, true, false)]  // nothing unpacked, the version is already there
        [InlineData(false, false, true)]
        public void RenameToVersionDirectory(bool unpacked, bool versionExists, bool fails)
        {
            App.Get<AppVersionManager>().RelevantBundle = new AppVersionInfoDto { Version = "8.6.0", BuildVersion = "0.0.2" };
            var version = Path.Combine(_destination, "8.6.0-0.0.2");
            if (unpacked) WriteFile(Path.Combine(_destination, "app", "core.dll"), "new");
            if (versionExists) WriteFile(Path.Combine(version, "stale.dll"), "old");

            Assert.Equal(fails ? new[] { "error", "finish" } : new[] { "finish" }, Run(new RenameToVersionDirectoryStep(_destination)));

            Assert.False(Directory.Exists(Path.Combine(_destination, "app")));
            Assert.Equal(unpacked, File.Exists(Path.Combine(version, "core.dll")));
            Assert.Equal(versionExists && !unpacked, File.Exists(Path.Combine(version, "stale.dll")));
        }

        // An old (non-migrated) launcher keeps its data in the "Braredex" sub-folder, with icons and cache.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UserData_BackedUpFromThePreviousInstall_IsRestoredIntoTheNewOne(bool migrated)
        {
            var previous = migrated ? _destination : Path.Combine(_destination, Resources.OldExecutableFileName);
            var temp = Path.Combine(_root, "temp");
            var target = Path.Combine(_root, "new");
            var files = new[] { Resources.KeyValueStorageFileName, Resources.GamesInfo, Resources.GameStorage };
            foreach (var file in files)
            {
                WriteFile(Path.Combine(previous, file), file);
            }

            WriteFile(Path.Combine(previous, Resources.IconsFolderName, "1.png"), "icon");
            WriteFile(Path.Combine(previous, Resources.CacheFolderName, "a", "b.bin"), "cache");
            WriteFile(Path.Combine(previous, "other.dll"), "x");

            Assert.Equal(new[] { "finish" }, Run(new BackupUserDataStorageToTempStep(_destination, temp, migrated)));
            Directory.Delete(_destination, true);
            Assert.Equal(new[] { "finish" }, Run(new RestoreUserDataStorageFromTempStep(target, temp, migrated)));

            Assert.All(files, x => Assert.Equal(x, File.ReadAllText(Path.Combine(target, x))));
            Assert.Equal(!migrated, File.Exists(Path.Combine(target, Resources.IconsFolderName, "1.png")));
            Assert.Equal(!migrated, File.Exists(Path.Combine(target, Resources.CacheFolderName, "a", "b.bin")));
            Assert.False(File.Exists(Path.Combine(target, "other.dll")));
        }

        // Upgrading an old launcher: its standalone apps go to %TEMP% and come back into the new install folder.
        [Fact]
        public void StandaloneApps_BackedUpFromTheOldLauncher_AreRestoredIntoTheNewInstall()
        {
            var apps = Path.Combine(_destination, Resources.OldExecutableFileName, Resources.StandAloneAppsFolder);
            WriteFile(Path.Combine(apps, "Solitaire", "game.exe"), "game");
            var target = Path.Combine(_root, "new");

            Assert.Equal(new[] { "finish" }, Run(new BackupContentStep(_destination, false)));
            Assert.False(Directory.Exists(apps));
            Assert.Equal(new[] { "finish" }, Run(new RestoreBackupContentStep(target)));

            Assert.Equal("game", File.ReadAllText(Path.Combine(target, Resources.StandAloneAppsFolder, "Solitaire", "game.exe")));
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), Resources.StandAloneAppsFolder)));
        }
    }
}
