/*
 * Asks the version service which bundle to install and stores the answer in
 * AppVersionManager.RelevantBundle. The constructor fixes the launch type and the version pair to
 * report. Execute builds the matching command, keeps any error text, and on the result raises
 * Finish for a bundle or OnError for none.
 */
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;
using SetupWPF.Engine;
using SetupWPF.Model.Commands;
using SetupWPF.Model.Steps;
using System;

namespace SetupWPF.Model.Install.Update
{
    public class GetBundleInfoStep : IProcessStep
    {
        private string _buildVersion;
        private string _version;

        private AppLaunchType _appLaunchType;

        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;
        public event EventHandler Start;

        public GetBundleInfoStep(AppLaunchType type)
        {
            Initialize(type);
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            Logger.Log(string.Format("GetVersionCmd request: ({0}, {1}), _appLaunchType:{2}",
                _version, _buildVersion, _appLaunchType));

            // The cast gives the conditional operator a common type; GetVersionLatestCmd is used
            // only for background updates.
            var versionCmd = (_appLaunchType == AppLaunchType.BackgroundUpdate)
                ? (DesktopApiCmd<AppVersionInfoDto>)new GetVersionLatestCmd(_version, _buildVersion)
                : new GetVersionCmd(_version, _buildVersion);

            // A failed request gives its error, then a null result; an empty answer gives only the null result.
            string requestError = null;
            versionCmd.OnResult((bundle) =>
            {
                Logger.Log("GetVersionCmd response: " + bundle.ToJson());
                // Assigned before the null check, so a failed request also overwrites any earlier
                // bundle with null.
                App.Get<AppVersionManager>().RelevantBundle = bundle;

                if (bundle != null)
                {
                    Finish?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // The error text is passed as the sender argument, not this step.
                    OnError?.Invoke(requestError ?? $"{versionCmd.Path}: no version in the answer", EventArgs.Empty);
                }
            }).OnError((error) =>
            {
                requestError = error;
            }).Execute();
        }
        /// <summary>
        /// Background updates report the registry's installed version and fall back field by field
        /// to the packaged resource values. For example, a registry Version of 1.4 with an empty
        /// BuildVersion gives 1.4 plus the resource build.
        /// </summary>
        private void Initialize(AppLaunchType type)
        {
            _appLaunchType = type;

            if (type != AppLaunchType.BackgroundUpdate)
            {
                _version = ResourcesConfig.GetVersion();
                _buildVersion = ResourcesConfig.GetBuildVersion();
            }
            else
            {
                var registryData = App.Get<WindowsRegistry>().InstallData;
                _version = string.IsNullOrEmpty(registryData?.Version) ? ResourcesConfig.GetVersion() : registryData.Version;
                _buildVersion = string.IsNullOrEmpty(registryData?.BuildVersion) ? ResourcesConfig.GetBuildVersion() : registryData.BuildVersion;
            }
        }
    }
}
