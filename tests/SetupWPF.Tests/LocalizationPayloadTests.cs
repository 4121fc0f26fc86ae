using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Games;
using SetupWPF.Model.Install.Initialization;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using Xunit;

namespace SetupWPF.Tests
{
    // Job 11 (language selection, localization, the language in the themes URL) and the payload the setup carries.
    public class LocalizationPayloadTests : SavedProgramState
    {
        private const string ThemesScene =
            "{\"children\":[{\"widgets\":[{\"model\":{\"repeaters\":{\"installerThemes\":[" +
            "{\"template_options\":{\"theme_id\":\"plain\",\"gameId\":\"0\",\"installer_type\":\"new\"}}," +
            "{\"template_options\":{\"theme_id\":\"blue\",\"gameId\":\"0\",\"installer_type\":\"new\"}}]}}}]}]}";

        private readonly string _setupInfo = Path.Combine(
            Path.GetDirectoryName(typeof(InitializePayloadStep).Assembly.Location), Resources.SetupInfoFileName);
        private readonly object _themes = GameThemeManager.InstallerThemes;

        public override void Dispose()
        {
            File.Delete(_setupInfo);
            typeof(GameThemeManager).GetProperty(nameof(GameThemeManager.InstallerThemes)).SetValue(null, _themes);
            base.Dispose();
        }

        private static bool Run(ProcessStep step)
        {
            var finished = false;
            var failed = false;
            var processStep = new ProcessStepCreator(null).Get(step);
            processStep.Finish += (s, e) => finished = true;
            processStep.OnError += (s, e) => failed = true;
            processStep.Execute();
            Assert.True(finished);
            return !failed;
        }

        private static Language RunLocaliser()
        {
            Localizer.Language = Language.KO;
            Assert.True(Run(ProcessStep.InitializeLocalizer));
            return Localizer.Language;
        }

        [Fact]
        public void InitializeLocaliser_TakesStorageLocaleThenPayloadThenRegistryThenOsCulture()
        {
            var folder = NewFolder("install");
            var storage = Path.Combine(folder, Resources.OldExecutableFileName, Resources.KeyValueStorageFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(storage));
            File.WriteAllText(storage, "{\"locale\":\"de\"}");
            SetInstallValue(Resources.RegistryInstallFolderKey, folder);
            SetInstallValue(Resources.RegistryInstalledVersionKey, "8.5.0");
            SetInstallValue(Resources.RegistryLanguageKey, (int)Language.RU);
            Payload.Load("{\"LanguageId\":3}");
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");

            Assert.Equal(Language.DE, RunLocaliser());
            File.Delete(storage);
            Assert.Equal(Language.FR, RunLocaliser());
            Payload.Load("{\"LanguageId\":42}");
            Assert.Equal(Language.EN, RunLocaliser());
            Payload.Load(null);
            Assert.Equal(Language.RU, RunLocaliser());
            using (var key = Microsoft.Win32.Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey, true))
            {
                key.DeleteValue(Resources.RegistryInstalledVersionKey);
            }
            Assert.Equal(Language.JA, RunLocaliser());
        }

        [Theory]
        [InlineData(Language.RU, LocalizationKeys.same_version_installed, null, "Это приложение уже установлено на твой компьютер")]
        [InlineData(Language.IT, LocalizationKeys.same_version_installed, null, "This application is already installed on your computer")]
        [InlineData(Language.DE, "no_such_key", null, "no_such_key")]
        [InlineData(Language.EN, LocalizationKeys.discSpaceRequiredMb, 512, "Space Required: 512 MB")]
        public void Localize_UsesTheLanguageThenEnglishThenTheKey(Language language, string key, object arg, string expected)
        {
            Localizer.Language = language;

            Assert.Equal(expected, arg == null ? Localizer.Localize(key) : Localizer.Localize(key, arg));
        }

        // Dialogs with an accept and a decline button: the two labels differ in every language.
        [Fact]
        public void Localize_AcceptAndDeclineDifferInEveryLanguage()
        {
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                Localizer.Language = language;
                Assert.NotEqual(Localizer.Localize(LocalizationKeys.accept), Localizer.Localize(LocalizationKeys.decline));
            }
        }

        [Fact]
        public void InitializeGameThemeContent_LoadsThemesForTheCurrentLanguage()
        {
            var sceneFile = Path.Combine(TestEnvironment.Stub.DataDir, "installer", "8.6.0", "ru.json");
            Directory.CreateDirectory(Path.GetDirectoryName(sceneFile));
            File.WriteAllText(sceneFile, ThemesScene);
            Localizer.Language = Language.RU;
            Payload.Load("{\"ThemeId\":\"blue\"}");
            try
            {
                Assert.True(Run(ProcessStep.InitializeGameThemeContent));
            }
            finally
            {
                File.Delete(sceneFile);
            }

            Assert.Equal(2, GameThemeManager.InstallerThemes.Count);
            Assert.Equal("blue", GameThemeManager.Current.TemplateOptions.ThemeId);
            Assert.Single(TestEnvironment.Stub.ReceivedAt("8.6.0/ru/installer"));
        }

        [Theory]
        [InlineData(null)] // 404
        [InlineData("{\"children\":[{\"widgets\":[]}]}")]
        public void InitializeGameThemeContent_WithoutThemes_RaisesOnErrorWithTheReason(string scene)
        {
            var sceneFile = Path.Combine(TestEnvironment.Stub.DataDir, "installer", "8.6.0", "ko.json");
            Directory.CreateDirectory(Path.GetDirectoryName(sceneFile));
            if (scene != null)
            {
                File.WriteAllText(sceneFile, scene);
            }
            Localizer.Language = Language.KO;
            object sender = null;
            var step = new InitializeGameThemeContentStep();
            step.OnError += (s, e) => sender = s;
            try
            {
                step.Execute();
            }
            finally
            {
                File.Delete(sceneFile);
            }

            Assert.False(string.IsNullOrEmpty(sender as string));
        }

        [Fact]
        public void InitializePayload_LoadsTheSetupFileAndMarksTheFirstLaunchWithEachAd()
        {
            File.WriteAllText(_setupInfo,
                "{\"collectorApiUrl\":\"http://c\",\"LanguageId\":2,\"ThemeId\":\"t1\",\"AppId\":5,\"PlayVideoOnInstall\":true," +
                "\"TrafficSource\":{\"Source\":\"google\",\"Campaign\":\"spring\"},\"GoogleAnalyticsUUID\":[\"ga-1\"]}");

            Assert.True(Run(ProcessStep.InitializePayload));
            Assert.Equal("http://c", Payload.Data.CollectorApiUrl);
            Assert.Equal(2, Payload.Data.LanguageId);
            Assert.Equal("t1", Payload.Data.ThemeId);
            Assert.Equal(5, Payload.Data.AppId);
            Assert.True(Payload.PlayVideoOnInstall);
            Assert.Equal("spring", Payload.Data.TrafficSource.Campaign);
            Assert.Equal("ga-1", Payload.Data.GoogleAnalyticsUUID.Single());
            Assert.True(Payload.FirstUniqueLaunchWithCurrentAd);

            Assert.True(Run(ProcessStep.InitializePayload));
            Assert.False(Payload.FirstUniqueLaunchWithCurrentAd);

            File.WriteAllText(_setupInfo, "{\"LanguageId\":1}");
            Assert.True(Run(ProcessStep.InitializePayload));
            Assert.True(Payload.FirstUniqueLaunchWithCurrentAd);
        }

        [Theory]
        [InlineData(null, "{\"LanguageId\":4}", 4, true)] // from the registry: not a launch with an ad
        [InlineData(null, null, null, true)]
        [InlineData("{bad", null, null, false)]
        public void InitializePayload_WithoutSetupFile_ReadsTheRegistryPayload(string setupFile, string registryPayload,
            int? language, bool succeeds)
        {
            if (setupFile != null)
            {
                File.WriteAllText(_setupInfo, setupFile);
            }
            if (registryPayload != null)
            {
                SetInstallValue(Resources.RegistryPayloadKey, registryPayload);
            }
            Payload.Load(null);
            Payload.FirstUniqueLaunchWithCurrentAd = false;

            Assert.Equal(succeeds, Run(ProcessStep.InitializePayload));
            Assert.Equal(language, Payload.Data?.LanguageId);
            Assert.False(Payload.FirstUniqueLaunchWithCurrentAd);
        }
    }
}
