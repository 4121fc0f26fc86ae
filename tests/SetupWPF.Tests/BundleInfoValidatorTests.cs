using System;
using System.IO;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Engine;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Install.Update;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Steps;
using SetupWPF.Model.Validation;
using SetupWPF.Properties;
using Xunit;

namespace SetupWPF.Tests
{
    // GetBundleInfoStep (first step of the install, silent install and background update) and the launch validators.
    public class BundleInfoValidatorTests : SavedProgramState
    {
        private const string Releases =
            "[{\"version\":\"8.6.0\",\"buildVersion\":\"0.0.1\",\"relevantVersion\":\"8.6.0\",\"updateType\":\"Full\",\"link\":\"bundle.zip\",\"size\":10}," +
            " {\"version\":\"8.7.0\",\"buildVersion\":\"0.0.2\",\"relevantVersion\":\"8.6.0\",\"updateType\":\"Partial\",\"link\":\"b2.zip\",\"size\":5}]";

        private readonly string _releasesFile = Path.Combine(TestEnvironment.Stub.DataDir, "releases.json");

        public BundleInfoValidatorTests()
        {
            Localizer.Language = Language.EN;
        }

        public override void Dispose()
        {
            File.Delete(_releasesFile);
            base.Dispose();
        }

        private static AppVersionManager Versions => App.Get<AppVersionManager>();

        [Fact]
        public void GetBundleInfo_SetsTheRelevantBundleFromTheRelease()
        {
            File.WriteAllText(_releasesFile, Releases);
            var step = new ProcessStepCreator(null).Get(ProcessStep.GetBundleInfo);
            var finished = false;
            step.Finish += (s, e) => finished = true;

            step.Execute();

            Assert.True(finished);
            Assert.Equal("8.6.0-0.0.1", Versions.RelevantBundle.ToString());
            Assert.Equal(TestEnvironment.Stub.BaseUrl + "/files/bundle.zip", Versions.RelevantBundle.BundleLink);
            Assert.Equal(10, Versions.RelevantBundle.Size);
        }

        [Fact]
        public void GetBundleInfo_ForBackgroundUpdate_AsksForTheLatestAfterTheInstalledVersion()
        {
            File.WriteAllText(_releasesFile, Releases);
            SetInstalledVersion("8.6.0", "0.0.1");

            new GetBundleInfoStep(AppLaunchType.BackgroundUpdate).Execute();

            Assert.Equal("8.7.0-0.0.2", Versions.RelevantBundle.ToString());
            Assert.Equal(UpdateType.Partial, Versions.RelevantBundle.Type);
        }

        [Fact]
        public void GetBundleInfo_UnknownVersion_RaisesOnErrorAndClearsTheBundle()
        {
            Versions.RelevantBundle = new AppVersionInfoDto { Version = "1.0" };
            var step = new GetBundleInfoStep(AppLaunchType.InstallSilent);
            object error = null;
            var finished = false;
            step.OnError += (s, e) => error = s;
            step.Finish += (s, e) => finished = true;

            step.Execute();

            Assert.Contains("api/release/8.6.0/0.0.1", error as string);
            Assert.False(finished);
            Assert.Null(Versions.RelevantBundle);
        }

        [Theory]
        [InlineData("newer", LocalizationKeys.newer_version_installed)]
        [InlineData("newer build", LocalizationKeys.newer_version_installed)]
        [InlineData("same", LocalizationKeys.same_version_installed)]
        [InlineData("any", LocalizationKeys.same_version_installed)]
        [InlineData("store", LocalizationKeys.convert_and_launch_message)]
        [InlineData("outdated", LocalizationKeys.installer_version_is_outdated)]
        public void Validator_FailingCase_ReportsTheReasonAndFails(string failingCase, string messageKey)
        {
            ILaunchValidator validator = new NewerOrSameVersionInstalledValidator();
            switch (failingCase)
            {
                case "newer":
                    SetInstalledVersion("9.0.0", "0.0.1");
                    break;
                case "newer build":
                    SetInstalledVersion("8.6.0", "0.0.2");
                    break;
                case "same":
                    SetInstalledVersion("8.6.0", "0.0.1");
                    break;
                case "any":
                    SetInstalledVersion("1.0.0", "0.0.1");
                    validator = new AnyVersionInstalledValidator();
                    break;
                case "store":
                    SetInstallValue(Resources.RegistryStoreFlag, 1);
                    validator = new StandaloneConvertationValidator();
                    break;
                case "outdated":
                    Versions.RelevantBundle = new AppVersionInfoDto { RelevantVersion = "8.10.0" };
                    validator = new IsInstallerVersionUnsupportedValidator();
                    break;
            }
            string message = null;
            validator.OnError(m => message = m);

            Assert.False(validator.Validate());
            Assert.Equal(Localizer.Localize(messageKey), message);
        }

        [Fact]
        public void Validators_OlderInstallAndSupportedInstaller_Pass()
        {
            Assert.True(new AnyVersionInstalledValidator().Validate());
            SetInstalledVersion("8.5.0", "0.0.9");
            Versions.RelevantBundle = new AppVersionInfoDto { RelevantVersion = "8.6.0" };
            string message = null;
            var validators = new ILaunchValidator[]
            {
                new NewerOrSameVersionInstalledValidator(), new StandaloneConvertationValidator(),
                new IsInstallerVersionUnsupportedValidator(), new InternetConnectionValidator()
            };

            foreach (var validator in validators)
            {
                validator.OnError(m => message = m);
                Assert.True(validator.Validate(), validator.GetType().Name);
            }
            Assert.Null(message);
        }

        [Fact]
        public void InternetConnectionValidator_UnreachableHost_ReportsNoConnection()
        {
            var desktopUrl = Environment.GetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL");
            Environment.SetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL", ClosedPortUrl());
            var validator = new InternetConnectionValidator();
            string message = null;
            validator.OnError(m => message = m);
            try
            {
                Assert.False(validator.Validate());
            }
            finally
            {
                Environment.SetEnvironmentVariable("SETUPWPF_DESKTOP_API_URL", desktopUrl);
            }

            Assert.Equal(Localizer.Localize(LocalizationKeys.no_internet_connection), message);
        }
    }
}
