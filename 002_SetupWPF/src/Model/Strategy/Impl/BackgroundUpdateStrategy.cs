/*
 * Runs a background update of the installed app. Invoke first executes a GetBundleInfoStep, and
 * only when that step raises Finish does Run begin. Run checks the validator and exits the process
 * if the check fails. It then reads the relevant bundle from AppVersionManager and builds every
 * step from one process DTO. Analytics are sent on a worker task while the steps run in a fixed
 * order through a StepsQueue. The queue's error handler, and any validator error registered in the
 * constructor, shut down with code 1, and the queue's Finally handler shuts down with code 0.
 */
using System;
using System.Threading.Tasks;
using SetupWPF.Analytics;
using SetupWPF.Analytics.Mappers;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Install.Update;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Model.Validation;
using SetupWPF.Navigation;

namespace SetupWPF.Model.Strategy.Impl
{
    public class BackgroundUpdateStrategy : IAppLaunchStrategy
    {
        /// <summary>
        /// Exposed read-only; the DTO it builds in Run is shared by every step from the
        /// ProcessStepCreator.
        /// </summary>
        public readonly IProcessDtoBuilder ProcessDtoBuilder;
        public readonly ILaunchValidator Validator;

        public BackgroundUpdateStrategy(IProcessDtoBuilder builder, ILaunchValidator validator)
        {
            ProcessDtoBuilder = builder;
            Validator = validator;

            // Registering here means the validator's error callback is already in place before
            // Invoke can reach Validate.
            Subscribe();
        }

        public void Invoke()
        {
            var step = new GetBundleInfoStep(AppLaunchType.BackgroundUpdate);
            // The handler is attached before Execute so the Finish event cannot be missed; sender
            // and args are ignored.
            step.Finish += (_, __) =>
            {
                Run();
            };
            step.Execute();
        }

        private void LogInfo(AppVersionInfoDto bundle)
        {
            Logger.Log($"{GetType()} run");
            // The version part interpolates the bundle object itself, so it prints the bundle's
            // ToString result.
            Logger.Log($"Start: {GetType()} : BundleLink:{bundle.BundleLink}, updateType:{bundle.Type}, version:{bundle}");
        }

        private void Run()
        {
            if (!Validator.Validate())
            {
                // Releasing the mutex before Environment.Exit(0) matters because Exit ends the
                // process and no later line in Run runs.
                MutexHelper.Release();
                Environment.Exit(0);
            }

            var manager = App.Get<AppVersionManager>();
            var bundle = manager.RelevantBundle;
            // True when IsSameVersionInstalled(false) returns false; it gates the cleanRegistry
            // and registrationInOs steps in the queue below.
            var hasOldBraredexPlay = !manager.IsSameVersionInstalled(false);

            var stepCreator = new ProcessStepCreator(ProcessDtoBuilder.Build());
            LogInfo(bundle);
            // Returns at once because the sends run on a worker task, so analytics never delay the
            // steps.
            SendUpdateEvent();

            var initializeLocalizer = stepCreator.Get(ProcessStep.InitializeLocalizer);
            var initializeGameThemeContent = stepCreator.Get(ProcessStep.InitializeGameThemeContent);
            var tryRemoveService = stepCreator.Get(ProcessStep.TryRemoveService);
            var saveInstallSettings = stepCreator.Get(ProcessStep.SaveInstallSettingsRegistry);
            var registrationInOs = stepCreator.Get(ProcessStep.RegistrationInOs);
            var installServiceStep = stepCreator.Get(ProcessStep.InstallService);
            var removeTempFiles = stepCreator.Get(ProcessStep.RemoveTempFiles);
            var renameToVersionDirectory = stepCreator.Get(ProcessStep.RenameToVersionDirectory);
            // Only the download step receives an extra argument, the bundle link from the relevant
            // bundle.
            var downloadFiles = stepCreator.Get(ProcessStep.DownloadFiles, bundle.BundleLink);
            var unzipFiles = stepCreator.Get(ProcessStep.UnzipFiles);
            var removeFilesMarkedAsDeleted = stepCreator.Get(ProcessStep.RemoveFilesMarkedAsDeleted);
            var duplicatePreviousVersion = stepCreator.Get(ProcessStep.DuplicatePreviousVersion);
            var cleanRegistry = stepCreator.Get(ProcessStep.CleanRegistry);
            var removeDeprecatedVersions = stepCreator.Get(ProcessStep.RemoveDeprecatedVersions);
            var registerUninstaller = stepCreator.Get(ProcessStep.SetUninstaller);
            var removeUserPermissionFromServiceStep = stepCreator.Get(ProcessStep.RemoveUserPermissionFromServiceStep);
            var updateFramework = stepCreator.Get(ProcessStep.UpdateFramework);
            var net6Step = stepCreator.Get(ProcessStep.InstallNet6);

            // Steps run in the listed order. duplicatePreviousVersion is added between download
            // and unzip only for Partial bundles. ClearIconsCacheStep is created by the queue
            // itself rather than by the step creator.
            new StepsQueue()
                .Then(tryRemoveService)
                .Then(initializeLocalizer)
                .Then(initializeGameThemeContent)
                .Then(downloadFiles)
                .ThenIf(duplicatePreviousVersion, bundle.Type == Install.Update.UpdateType.Partial)
                .Then(registerUninstaller)
                .Then(unzipFiles)
                .Then(removeFilesMarkedAsDeleted)
                .Then(renameToVersionDirectory)
                .Then(removeTempFiles)
                .Then(net6Step)
                .Then(installServiceStep)
                .ThenIf(cleanRegistry, hasOldBraredexPlay)
                .ThenIf(registrationInOs, hasOldBraredexPlay)
                .Then(saveInstallSettings)
                .Then(removeDeprecatedVersions)
                .Then(removeUserPermissionFromServiceStep)
                .Then<ClearIconsCacheStep>()
                .Then(updateFramework)
                .OnError((_, __) =>
                {
                    // A failing step ends the app with exit code 1.
                    App.Get<NavigationManager>().Shutdown(1);
                })
                .Finally(() =>
                {
                    // Shutdown code 0 marks a normal end of the queue.
                    App.Get<NavigationManager>().Shutdown(0);
                })
                .Execute();
        }

        private void SendUpdateEvent()
        {
            // Exceptions thrown inside this task are not observed by Run.
            Task.Run(() =>
            {
                var collectorApi = App.Get<CollectorApi>();
                collectorApi.Send(EventName.StartBackgroundUpdate, null);
                var log = InstallerLogDto.CreateDefault()
                    .With(x =>
                    {
                        x.Type = LogType.AppUpdate;
                    }).With(x =>
                    {
                        x.UpdateType = Analytics.UpdateType.BackgroundUpdate;
                    }).With(x =>
                    {
                        // The null-conditional chain leaves Marketing null when either
                        // Payload.Data or its TrafficSource is null.
                        x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto();
                    });
                var logsApi = App.Get<InstallerLogsApi>();
                logsApi.Send(log);
            });
        }
        
        private void Subscribe()
        {
            // With a null validator no subscription is made. The error message is ignored, and any
            // reported error shuts down with code 1.
            Validator?.OnError(message =>
            {
                App.Get<NavigationManager>().Shutdown(1);
            }); 
        }
    }
}
