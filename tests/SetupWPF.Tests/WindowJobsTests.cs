using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Engine;
using SetupWPF.LaunchHost;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Games;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Install.Update;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall;
using SetupWPF.Navigation;
using SetupWPF.Properties;
using SetupWPF.ViewModel;
using SetupWPF.ViewModel.TreeView;
using Xunit;

namespace SetupWPF.Tests
{
    /// <summary>
    /// The window jobs' view models and queues in-process. Pages cannot be made under Mono (PresentationFramework),
    /// and Mono's Dispatcher ends the process when an operation throws, so NavigationManager's dispatcher is not run:
    /// Show and Shutdown stay queued. Only the uninstall test runs it, as its queue shows no page.
    /// </summary>
    public class WindowJobsTests : IDisposable
    {
        private const string Net6Key = @"SOFTWARE\dotnet";

        // the API stub answers every request the view models make
        private readonly string _stubUrl = TestEnvironment.Stub.BaseUrl;
        private readonly string _root = TestEnvironment.NewTempFolder("window-job");
        private readonly string _temp = new TempDestinationDirectory().Path;
        private readonly UiThread _ui;
        private readonly List<InstallerTheme> _themes = GameThemeManager.InstallerThemes;
        private readonly AppVersionInfoDto _bundle = App.Get<AppVersionManager>().RelevantBundle;
        private readonly bool _hadProductKey = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultBraredexPlayKey) != null;
        private string _bundleFile;
        private bool _net6Set;

        public WindowJobsTests()
        {
            TestEnvironment.ResetCancel();
            DeleteFolder(_temp);
            _ui = new UiThread();

            var image = new Image { Href = "https://cdn.example/art.png" };
            GameThemeManager.Initialize(new List<InstallerTheme>
            {
                new InstallerTheme
                {
                    Strings = new InstallerThemeStrings { ProgressStatusLast = "Installing", SliderText1 = "one", SliderText3 = "three" },
                    Images = new Images { Image = image, GameArt = image, SliderImage1 = image },
                    TemplateOptions = new TemplateOptions { InstallerType = "new", GameId = "0", SyncMobile = "false" }
                }
            });
        }

        public void Dispose()
        {
            StepsQueue.Cancel();
            TestEnvironment.ResetCancel();
            new UiThread();
            App.Get<BootstrapperEng>().Init(null);
            GameThemeManager.Initialize(_themes);
            App.Get<AppVersionManager>().RelevantBundle = _bundle;
            DeleteFolder(_root);
            DeleteFolder(_temp);
            if (_bundleFile != null) File.Delete(_bundleFile);
            if (_net6Set) Registry.LocalMachine.DeleteSubKeyTree(Net6Key, false);
            Registry.Users.DeleteSubKeyTree(_hadProductKey ? Resources.RegistryUsersDefaultKey : Resources.RegistryUsersDefaultBraredexPlayKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(Resources.RegistryInstallKey, false);
            Registry.CurrentUser.OpenSubKey(Resources.RegistryRunWithOsPath, true)?.DeleteValue(Resources.ProductName, false);
            Registry.ClassesRoot.DeleteSubKeyTree(Resources.UriShcemeProtocolKey, false);
        }

        // Job 1: InprogressStepViewModel's queue up to PlayNow starting the installed launcher. A first install goes to
        // the folder the user chose, its bundle downloaded in the background as InstallStrategy starts it; an update
        // (8.5.0 installed) downloads in the queue, keeps the previous version and removes older ones.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InstallPutsTheBundleInPlaceSavesTheSettingsAndStartsTheLauncher(bool update)
        {
            SetNet6Installed();
            GiveBurnEngine();
            _bundleFile = Path.Combine(TestEnvironment.Stub.DataDir, "files", $"bundle-{Guid.NewGuid():N}.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(_bundleFile));
            using (var zip = ZipFile.Open(_bundleFile, ZipArchiveMode.Create))
            {
                using (var entry = zip.CreateEntry(Resources.ExecutableFileNameWithExtension).Open())
                {
                    var launcher = Launcher();
                    entry.Write(launcher, 0, launcher.Length);
                }

                using (var entry = new StreamWriter(zip.CreateEntry(RenameToVersionDirectoryStep.BundleContentFolder + "/content.txt").Open()))
                {
                    entry.Write("content");
                }
            }

            App.Get<AppVersionManager>().RelevantBundle = new AppVersionInfoDto
            {
                Version = "8.6.0", BuildVersion = "0.0.1", BundleLink = $"{_stubUrl}/files/{Path.GetFileName(_bundleFile)}"
            };
            var installFolder = new InstallCustomDestinationDirectory(_root).Path;
            if (update)
            {
                Directory.CreateDirectory(Path.Combine(installFolder, "8.4.0-0.0.1"));
                File.WriteAllText(Directory.CreateDirectory(Path.Combine(installFolder, "8.5.0-0.0.1")).FullName + "/old.txt", "old");
                using (var key = Registry.Users.CreateSubKey(Resources.RegistryUsersDefaultKey))
                {
                    key.SetValue(Resources.RegistryInstallFolderKey, installFolder);
                    key.SetValue(Resources.RegistryInstalledVersionKey, "8.5.0");
                    key.SetValue(Resources.RegistryInstalledBuildVersionKey, "0.0.1");
                }

                App.Get<WindowsRegistry>().MarkAsMigratedBraredexPlay();
            }

            var dto = update
                ? new ProcessDtoBuilder(new InstallDestinationDirectory(), new PreviousDestinationDirectory(), new TempDestinationDirectory()).Build()
                : InstallDto(_root);
            Assert.Equal(update, dto.IsUpgradeModeWithUI);
            // shell links are Windows's own (Mono has no IShellLink)
            dto.SkipShortcutCreation = true;
            IProcessStepAsync download = null;
            if (!update)
            {
                download = new ProcessStepCreator(dto).GetAsync(ProcessStep.DownloadFiles, App.Get<AppVersionManager>().RelevantBundle.BundleLink);
                download.ExecuteAsync();
                Assert.True(WaitFor(() => download.IsDone, 30));
            }

            var viewModel = new InprogressStepViewModel(new PageContext { ProcessDto = dto, DownloadFilesStep = download });

            var arguments = WaitForLaunch(installFolder);
            Assert.Contains("-setup-file=", arguments);
            Assert.Contains("-launch-point=[Page.InstallConfirmation][Button.Continue]", arguments);
            Assert.Equal("content", File.ReadAllText(Path.Combine(installFolder, "8.6.0-0.0.1", "content.txt")));
            Assert.False(Directory.Exists(Path.Combine(installFolder, RenameToVersionDirectoryStep.BundleContentFolder)));
            Assert.False(Directory.Exists(_temp));
            var data = App.Get<WindowsRegistry>().InstallData;
            Assert.Equal(installFolder, data.InstalledFolder);
            Assert.Equal("8.6.0", data.Version);
            Assert.True(App.Get<WindowsRegistry>().IsMigratedBraredexPlay());
            var exe = Path.Combine(installFolder, Resources.ExecutableFileNameWithExtension);
            Assert.Contains(exe, (string)Registry.CurrentUser.OpenSubKey(Resources.RegistryRunWithOsPath).GetValue(Resources.ProductName));
            Assert.StartsWith($"\"{exe}\"", (string)Registry.ClassesRoot.OpenSubKey(Resources.UriShcemeCommandKey).GetValue(string.Empty));
            Assert.Equal((int)InprogressStepViewModel.ProgressMaxValue, viewModel.ProgressValue);
            Assert.Equal(update, File.Exists(Path.Combine(installFolder, "8.5.0-0.0.1", "old.txt")));
            Assert.False(Directory.Exists(Path.Combine(installFolder, "8.4.0-0.0.1")));
        }

        // Job 1's error branches: a bundle that cannot be unpacked leaves the antivirus questionary up; another step's
        // failure (RegistrationInOsStep without Burn's engine) the aborted page. Either stops the queue: the launcher is
        // not started and the window is not closed.
        [Theory]
        [InlineData(true, Step.AntivirusQuestionary)]
        [InlineData(false, Step.InstallIsAborted)]
        public void AFailedStepKeepsItsPageUpAndStopsTheInstall(bool withBurnEngine, Step page)
        {
            if (withBurnEngine) GiveBurnEngine();
            App.Get<AppVersionManager>().RelevantBundle = new AppVersionInfoDto
                { Version = "8.6.0", BuildVersion = "0.0.1", BundleLink = $"{_stubUrl}/files/bundle.zip" };
            Directory.CreateDirectory(_temp);
            File.WriteAllText(Path.Combine(_temp, "BraredexPlaySetup.bundle"), "not a zip");

            new InprogressStepViewModel(new PageContext { ProcessDto = InstallDto(_root) });

            Assert.True(WaitFor(() => _ui.Posted().Count > 0, 60), "no page shown");
            Thread.Sleep(1000);
            Assert.Equal(new[] { page.ToString() }, _ui.Posted());
            Assert.True(StepsQueue.IsAbort);
        }

        // Job 2: a folder made in the tree (the new-folder node, typed name, focus lost) then Select: the name rule,
        // and the destination handed back to the install page.
        [Theory]
        [InlineData("Games", true)]
        [InlineData("Ga|mes", false)]
        [InlineData("existing", false)]
        public void SelectInstallFolderMakesTheTypedFolderTheDestination(string name, bool accepted)
        {
            Directory.CreateDirectory(Path.Combine(_root, "existing"));
            var context = new PageContext { ProcessDto = InstallDto(_root) };
            var before = context.ProcessDto.Destination.Path;
            var viewModel = new SelectInstallFolderStepViewModel(context);
            var folderNode = Flatten(viewModel.DirItems).Single(x => x.FullName == _root);

            // the folder's new-folder entry as ItemProvider makes it (it adds it only where the Windows ACL allows)
            viewModel.NewFolderSelected(new TreeViewDirectoryItem(folderNode, viewModel.NewFolderSelected, viewModel.NewFolderSelected, "")
                { Name = "New folder", FullName = "" });
            var editable = folderNode.Items[1];
            Assert.True(editable.CanChange);
            editable.Name = name;
            editable.OnLostFocus.Execute(null);
            viewModel.OnSelectClick.Execute(null);

            Assert.Equal(accepted, viewModel.IsInstallationAllowed);
            Assert.Equal(accepted, context.IsLocationChanged);
            Assert.Equal(accepted ? Path.Combine(_root, name, Resources.ProductName) : before, context.ProcessDto.Destination.Path);
            Assert.Equal(name != "Ga|mes", Directory.Exists(Path.Combine(_root, name)));
        }

        // Job 5: the choice made on DeleteConfirm, then DeleteProcessStepViewModel's queue on the install the registry
        // names, ending with Shutdown. The Burn uninstall step cannot run here: the queue reports it and goes on.
        [Theory]
        [InlineData(UninstallMode.LeaveContent)]
        [InlineData(UninstallMode.All)]
        public void UninstallRemovesTheInstallAndKeepsUserDataOnlyWhenAsked(UninstallMode mode)
        {
            var installFolder = new InstallCustomDestinationDirectory(_root).Path;
            Directory.CreateDirectory(Path.Combine(installFolder, "8.6.0-0.0.1"));
            File.WriteAllText(Path.Combine(installFolder, Resources.KeyValueStorageFileName), "user data");
            new SaveInstallSettingsRegistryStep(installFolder).Execute();
            App.Get<WindowsRegistry>().MarkAsMigratedBraredexPlay();

            // as UninstallStrategy builds it
            var context = new PageContext
            {
                ProcessDto = new ProcessDtoBuilder(new PreviousDestinationDirectory(), new PreviousDestinationDirectory(),
                    new TempDestinationDirectory()).Build()
            };
            var confirm = new DeleteConfirmStepViewModel(context);
            (mode == UninstallMode.All ? confirm.OnFullDeleteRbClick : confirm.OnDeleteRbClick).Execute(null);
            confirm.OnConfirmClick.Execute(null);
            var ui = new UiThread();
            // made on the UI thread, as its page makes it
            ui.Post(() => new DeleteProcessStepViewModel(context));

            Assert.True(ui.RunUntilShutdown(), "no Shutdown");
            Assert.False(Directory.Exists(installFolder));
            Assert.Null(Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Resources.RegistryInstallKey));
            Assert.Equal(0, App.Get<NavigationManager>().ShutdownCode);
            Assert.Equal(mode == UninstallMode.LeaveContent, File.Exists(Path.Combine(_temp, Resources.KeyValueStorageFileName)));
        }

        // Job 7: Yes on the cancel page of an interactive install: queues cancelled, temp files and settings removed.
        // The Burn uninstall after them needs the engine Burn gives (BootstrapperEng.Bootstrapper), absent here.
        [Fact]
        public void CancelInstallStopsTheQueuesAndRemovesTempFilesAndSettings()
        {
            Directory.CreateDirectory(_temp);
            File.WriteAllText(Path.Combine(_temp, "BraredexPlaySetup.bundle"), "partial");
            new SaveInstallSettingsRegistryStep(new InstallCustomDestinationDirectory(_root).Path).Execute();

            Assert.Throws<NullReferenceException>(() => new AbortInstallStepViewModel().OnAbortButtonClick.Execute(null));

            Assert.True(StepsQueue.IsAbort);
            Assert.False(Directory.Exists(_temp));
            Assert.Null(Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey));
        }

        // Job 8: Update on the store-version page: the store mark removed and the previous install's launcher started,
        // told the setup file; without the launcher the setup shuts down.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StoreVersionUpdateRemovesTheStoreMarkAndLaunchesThePreviousInstall(bool launcherThere)
        {
            var previous = new InstallCustomDestinationDirectory(_root).Path;
            Directory.CreateDirectory(previous);
            if (launcherThere) File.WriteAllBytes(Path.Combine(previous, Resources.ExecutableFileNameWithExtension), Launcher());
            new SaveInstallSettingsRegistryStep(previous).Execute();
            App.Get<WindowsRegistry>().MarkAsMigratedBraredexPlay();
            App.Get<WindowsRegistry>().MarkAsStore();
            var context = new PageContext { ProcessDto = InstallDto(_root), ConvertationRequired = true };

            new StoreVersionConvertationViewModel(context).OnPlayNowClick.Execute(null);

            if (launcherThere)
            {
                var arguments = WaitForLaunch(previous);
                Assert.Contains("-launch-point=[Page.AppExists][Button.Launch]", arguments);
                Assert.True(File.Exists(Regex.Match(arguments, "-setup-file=(\\S+)").Groups[1].Value), arguments);
            }
            else
            {
                Assert.True(WaitFor(() => _ui.Posted().Contains("Shutdown"), 60), "no Shutdown");
            }
            Assert.False(App.Get<WindowsRegistry>().HasStoreFlag());
        }

        // Job 1's folder page with no installer theme loaded: the default label instead of the theme's.
        [Fact]
        public void InstallPageWithoutAThemeShowsTheDefaultLabel()
        {
            GameThemeManager.Initialize(new List<InstallerTheme>());

            var viewModel = new GameThemeInstallStepViewModel(new PageContext { ProcessDto = InstallDto(_root) });

            Assert.Equal(Localizer.Localize(LocalizationKeys.continue_key), viewModel.NextStepLbl);
        }

        // Launch on the failed-install page when the previous install has lost its launcher: the setup shuts down.
        [Fact]
        public void LaunchingAPreviousInstallWithoutItsLauncherShutsDown()
        {
            var previous = new InstallCustomDestinationDirectory(_root).Path;
            Directory.CreateDirectory(previous);
            new SaveInstallSettingsRegistryStep(previous).Execute();

            new InstallIsAbortedStepViewModel(new PageContext { ProcessDto = InstallDto(_root) }).OnPlayNowClick.Execute(null);

            Assert.True(WaitFor(() => _ui.Posted().Contains("Shutdown"), 60), "no Shutdown");
        }

        // Job 10: the slides are the theme's non-empty slider texts; the indicator marks the slide shown.
        [Fact]
        public void AlreadyMobilePlayerIndicatorFollowsTheSlideShown()
        {
            var viewModel = new AlreadyMobilePlayerStepViewModel(new PageContext { ProcessDto = InstallDto(_root) });

            viewModel.SlideChanged(1);

            Assert.Equal(new[] { "one", "three" }, viewModel.Slides);
            Assert.Equal(new[] { false, true }, viewModel.SlidesSwitch);
        }

        // Burn's engine as the tests' stand-in gives it.
        private static void GiveBurnEngine()
        {
            var bootstrapper = new BootstrapperEngine();
            StandInEngine.Attach(bootstrapper);
            App.Get<BootstrapperEng>().Init(bootstrapper);
        }

        // The process DTO of an install into a folder the user chose, as InstallStrategy builds it.
        private static Model.Dtos.InstallationProcessDto InstallDto(string folder)
        {
            return new ProcessDtoBuilder(new InstallCustomDestinationDirectory(folder), new PreviousDestinationDirectory(),
                new TempDestinationDirectory()).Build();
        }

        // The machine has the .NET 6.0.10 desktop runtime where InstallNet6RuntimeStep looks for it (otherwise the step
        // tries the CDN and fails).
        private void SetNet6Installed()
        {
            Assert.Null(Registry.LocalMachine.OpenSubKey(Net6Key));
            _net6Set = true;
            var dotnet = Path.Combine(_root, "dotnet");
            // the step's relative "shared\Microsoft.WindowsDesktop.App" is one folder name on Linux
            Directory.CreateDirectory(Path.Combine(dotnet, "shared\\Microsoft.WindowsDesktop.App", "6.0.10"));
            using (var key = Registry.LocalMachine.CreateSubKey(Net6Key + @"\Setup\InstalledVersions\x64\sharedhost"))
            {
                key.SetValue("Version", "6.0.10");
                key.SetValue("Path", dotnet);
            }
        }

        /// <summary>
        /// A launcher that writes the arguments it was started with to launched.txt beside it (Mono runs it).
        /// </summary>
        private static byte[] Launcher()
        {
            var file = Path.Combine(TestEnvironment.NewTempFolder("launcher"), Resources.ExecutableFileNameWithExtension);
            var result = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = file },
                "class L { static void Main(string[] a) { System.IO.File.WriteAllText(System.IO.Path.Combine(" +
                "System.AppDomain.CurrentDomain.BaseDirectory, \"launched.txt\"), string.Join(\" \", a)); } }");
            Assert.False(result.Errors.HasErrors);
            var bytes = File.ReadAllBytes(file);
            DeleteFolder(Path.GetDirectoryName(file));
            return bytes;
        }

        private static string WaitForLaunch(string folder)
        {
            var file = Path.Combine(folder, "launched.txt");
            Assert.True(WaitFor(() => File.Exists(file), 90), "the launcher was not started");
            Thread.Sleep(500);
            return File.ReadAllText(file);
        }

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (var i = 0; i < seconds * 4 && !condition(); i++) Thread.Sleep(250);
            return condition();
        }

        /// <summary>
        /// The thread of the dispatcher BootstrapperEngine.Run runs, given to NavigationManager. What is posted stays
        /// queued until RunUntilShutdown (a fresh frame each time: Mono's Dispatcher.Run reuses one frame per process).
        /// </summary>
        private sealed class UiThread
        {
            private readonly ManualResetEventSlim _run = new ManualResetEventSlim();
            private readonly Thread _thread;
            private Dispatcher _dispatcher;

            public UiThread()
            {
                var ready = new ManualResetEventSlim();
                _thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    ready.Set();
                    _run.Wait();
                    Dispatcher.PushFrame(new DispatcherFrame());
                }) { IsBackground = true };
                _thread.Start();
                ready.Wait();
                App.Get<NavigationManager>().Init(_dispatcher);
            }

            /// <summary>
            /// What NavigationManager posted and the dispatcher still holds, in order: the step of each Show, "Shutdown"
            /// for a Shutdown (read from the queues of Mono's Dispatcher).
            /// </summary>
            public List<string> Posted()
            {
                const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
                object Field(object owner, string name) => owner.GetType().GetField(name, Private).GetValue(owner);

                return ((object[])Field(_dispatcher, "priority_queues")).Where(queue => queue != null)
                    .SelectMany(queue => ((object[])Field(queue, "array")).OfType<DispatcherOperation>())
                    .Select(operation => ((Delegate)Field(operation, "delegate_method")).Target)
                    .Select(closure => closure.GetType().GetField("step")?.GetValue(closure)?.ToString() ?? "Shutdown")
                    .ToList();
            }

            public void Post(Action action)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }

            public bool RunUntilShutdown()
            {
                _run.Set();
                return _thread.Join(TimeSpan.FromSeconds(60));
            }
        }

        private static IEnumerable<TreeViewDirectoryItem> Flatten(IEnumerable<TreeViewDirectoryItem> nodes)
        {
            return nodes.SelectMany(x => new[] { x }.Concat(x.IsExpanded ? Flatten(x.Items) : Enumerable.Empty<TreeViewDirectoryItem>()));
        }

        private static void DeleteFolder(string path)
        {
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }
    }
}
