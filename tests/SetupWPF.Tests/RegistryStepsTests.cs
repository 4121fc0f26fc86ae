using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Properties;
using Xunit;

namespace SetupWPF.Tests
{
    /// <summary>
    /// Install data and flags the launches read back (WindowsRegistry, AppVersionManager), and the uninstall steps
    /// undoing the install's registry work. Mono's registry is real; what the base class does not save is removed here.
    /// </summary>
    public class RegistryStepsTests : SavedProgramState
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string OtherApp = "SetupWPF.Tests.OtherApp";
        private readonly WindowsRegistry _registry = App.Get<WindowsRegistry>();
        private readonly string _folder;

        public RegistryStepsTests()
        {
            _folder = Path.Combine(NewFolder("registry"), Resources.ProductName);
        }

        public override void Dispose()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(Resources.UriShcemeProtocolKey, false);
            Registry.Users.DeleteSubKeyTree(Resources.RegistryUsersDefaultBraredexPlayGamesKey, false);
            using (var run = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                run?.DeleteValue(Resources.ProductName, false);
                run?.DeleteValue(OtherApp, false);
            }

            base.Dispose();
        }

        private static void Run(IProcessStep step)
        {
            var events = new List<string>();
            step.OnError += (s, e) => events.Add("error");
            step.Finish += (s, e) => events.Add("finish");
            step.Execute();
            Assert.Equal(new[] { "finish" }, events);
        }

        private static object Value(RegistryKey root, string path, string name)
        {
            using (var key = root.OpenSubKey(path))
            {
                return key?.GetValue(name);
            }
        }

        // CleanRegistry runs when the registered install folder is empty (AppVersionManager): the install is forgotten,
        // the store and migration marks are not.
        [Fact]
        public void SavedInstallSettings_AreReadBack_AndCleanRegistryForgetsThemButNotTheFlags()
        {
            Localizer.Language = Language.DE;
            Run(new SaveInstallSettingsRegistryStep(_folder));
            _registry.MarkAsStore();
            Run(new SetMigratedBraredexPlayRegistryFlagStep());

            var data = _registry.InstallData;
            Assert.Equal(_folder, data.InstalledFolder);
            Assert.Equal("8.6.0", data.Version);
            Assert.Equal("0.0.1", data.BuildVersion);
            Assert.Equal(Language.DE, data.Language);
            // the copy older launchers read
            Assert.Equal(_folder, Value(Registry.CurrentUser, Resources.RegistryInstallKey, Resources.RegistryInstallFolderKey));
            Assert.NotNull(Value(Registry.CurrentUser, Resources.RegistryInstallKey, Resources.RegistryMigratedKey));

            _registry.CleanRegistry();

            data = _registry.InstallData;
            Assert.Null(data.InstalledFolder);
            Assert.Null(data.Version);
            Assert.Null(data.BuildVersion);
            Assert.Null(Value(Registry.CurrentUser, Resources.RegistryInstallKey, Resources.RegistryInstalledVersionKey));
            Assert.True(_registry.HasStoreFlag());
            Assert.True(_registry.IsMigratedBraredexPlay());

            _registry.RemoveStoreMark();
            Assert.False(_registry.HasStoreFlag());
            Assert.True(_registry.IsMigratedBraredexPlay());
        }

        // Every launch but the background update: an older setup's HKCU data moves to HKU once, never over newer data.
        [Fact]
        public void MigrateToUsersDefault_CopiesTheHkcuInstallDataOnlyWhenHkuHasNone()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Resources.RegistryInstallKey, false);
            Run(new MigrateToUsersDefaultRegistryStep());
            Assert.Null(Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey));

            using (var key = Registry.CurrentUser.CreateSubKey(Resources.RegistryInstallKey))
            {
                key.SetValue(Resources.RegistryInstallFolderKey, _folder);
                key.SetValue(Resources.RegistryInstalledVersionKey, "8.5.0");
                key.SetValue(Resources.RegistryInstalledBuildVersionKey, "0.0.3");
                key.SetValue(Resources.RegistryLanguageKey, (int)Language.FR);
            }

            Run(new MigrateToUsersDefaultRegistryStep());
            var data = _registry.InstallData;
            Assert.Equal(_folder, data.InstalledFolder);
            Assert.Equal("8.5.0", data.Version);
            Assert.Equal("0.0.3", data.BuildVersion);
            Assert.Equal(Language.FR, data.Language);

            using (var key = Registry.CurrentUser.CreateSubKey(Resources.RegistryInstallKey))
            {
                key.SetValue(Resources.RegistryInstalledVersionKey, "7.0.0");
            }

            Run(new MigrateToUsersDefaultRegistryStep());
            Assert.Equal("8.5.0", _registry.InstallData.Version);
        }

        // Job 5's queue after the install's: settings, flags, autorun, URI schemes go; others stay.
        [Fact]
        public void UninstallSteps_UndoTheInstallStepsRegistryWork()
        {
            var exe = Path.Combine(_folder, Resources.ExecutableFileNameWithExtension);
            using (var run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                run.SetValue(OtherApp, "other.exe");
            }

            Registry.Users.CreateSubKey(Resources.RegistryUsersDefaultBraredexPlayGamesKey).Close();
            Run(new SaveInstallSettingsRegistryStep(_folder));
            Run(new SetMigratedBraredexPlayRegistryFlagStep());
            Run(new AddToAutorunStep(_folder));
            Run(new UpdateUriShcemeStep(_folder));
            Assert.Equal($"\"{exe}\" --args -run-with-os", Value(Registry.CurrentUser, RunKey, Resources.ProductName));
            Assert.Equal($"\"{exe}\" %1", Value(Registry.ClassesRoot, Resources.UriShcemeCommandKey, ""));
            Assert.Equal("", Value(Registry.ClassesRoot, Resources.UriShcemeProtocolKey, "URL Protocol"));

            Run(new RemoveUriShcemeStep());
            Run(new RemoveUserSettingsStep());
            Run(new RemoveInstallSettingsStep());

            Assert.Null(Registry.ClassesRoot.OpenSubKey(Resources.UriShcemeProtocolKey));
            Assert.Null(Value(Registry.CurrentUser, RunKey, Resources.ProductName));
            Assert.Equal("other.exe", Value(Registry.CurrentUser, RunKey, OtherApp));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Resources.RegistryInstallKey));
            Assert.Null(Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultBraredexPlayGamesKey));
            Assert.Null(_registry.InstallData.Version);
            Assert.False(_registry.IsMigratedBraredexPlay());
        }
    }
}
