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
        public readonly IProcessDtoBuilder ProcessDtoBuilder;
        public readonly ILaunchValidator Validator;

        public BackgroundUpdateStrategy(IProcessDtoBuilder builder, ILaunchValidator validator)
        {
            ProcessDtoBuilder = builder;
            Validator = validator;

            Subscribe();
        }

        public void Invoke()
        {
            var step = new GetBundleInfoStep(AppLaunchType.BackgroundUpdate);
            step.Finish += (_, __) =>
            {
                Run();
                return;
            };
            step.Execute();
        }

        private void LogInfo(AppVersionInfoDto bundle)
        {
            Logger.Log($"{GetType()} run");
            Logger.Log($"Start: {GetType()} : BundleLink:{bundle.BundleLink}, updateType:{bundle.Type.ToString()}, version:{bundle.ToString()}");
        }

        private void Run()
        {
            if (!Validator.Validate())
            {
                MutexHelper.Release();
                Environment.Exit(0);
            }

            var manager = App.Get<AppVersionManager>();
            var bundle = manager.RelevantBundle;
            var isAppInstalled = !manager.IsSameVersionInstalled(false);

            var stepCreator = new ProcessStepCreator(ProcessDtoBuilder.Build());
            LogInfo(bundle);
            SendUpdateEvent();

            var step1 = stepCreator.Get(ProcessStep.InitializeLocalizer);
            var step2 = stepCreator.Get(ProcessStep.InitializeGameThemeContent);
            var step3 = stepCreator.Get(ProcessStep.TryRemoveService);
            var step4 = stepCreator.Get(ProcessStep.SaveInstallSettingsRegistry);
            var step5 = stepCreator.Get(ProcessStep.RegistrationInOs);
            var step6 = stepCreator.Get(ProcessStep.InstallService);
            var step7 = stepCreator.Get(ProcessStep.RemoveTempFiles);
            var step8 = stepCreator.Get(ProcessStep.RenameToVersionDirectory);
            var step9 = stepCreator.Get(ProcessStep.DownloadFiles, bundle.BundleLink);
            var step10 = stepCreator.Get(ProcessStep.UnzipFiles);
            var step11 = stepCreator.Get(ProcessStep.RemoveFilesMarkedAsDeleted);
            var step13 = stepCreator.Get(ProcessStep.DuplicatePreviousVersion);
            var step14 = stepCreator.Get(ProcessStep.CleanRegistry);
            var step15 = stepCreator.Get(ProcessStep.RemoveDeprecatedVersions);
            var step16 = stepCreator.Get(ProcessStep.SetUninstaller);
            var step17 = stepCreator.Get(ProcessStep.RemoveUserPermissionFromServiceStep);
            var step18 = stepCreator.Get(ProcessStep.UpdateFramework);
            var step19 = stepCreator.Get(ProcessStep.InstallNet6);

            new StepsQueue()
                .Then(step3)
                .Then(step1)
                .Then(step2)
                .Then(step9)
                .ThenIf(step13, bundle.Type == Install.Update.UpdateType.Partial)
                .Then(step16)
                .Then(step10)
                .Then(step11)
                .Then(step8)
                .Then(step7)
                .Then(step19)
                .Then(step6)
                .ThenIf(step14, isAppInstalled)
                .ThenIf(step5, isAppInstalled)
                .Then(step4)
                .Then(step15)
                .Then(step17)
                .Then<ClearIconsCacheStep>()
                .Then(step18)
                .OnError((_, __) =>
                {
                    App.Get<NavigationManager>().Shutdown(1);
                    return;
                })
                .Finally(() =>
                {
                    App.Get<NavigationManager>().Shutdown(0);
                    return;
                })
                .Execute();
        }

        private void SendUpdateEvent()
        {
            Task.Run(() =>
            {
                var appsFlyer = App.Get<CollectorApi>();
                appsFlyer.Send(EventName.StartBackgroundUpdate, null);
                var log = InstallerLogDto.CreateDefault()
                    .With(x =>
                    {
                        x.Type = LogType.AppUpdate;
                        return;
                    }).With(x =>
                    {
                        x.UpdateType = Analytics.UpdateType.BackgroundUpdate;
                        return;
                    }).With(x =>
                    {
                        x.Marketing = Payload.Data?.TrafficSource == null ? null : TrafficSourceMapper.ToMarketingDataDto(Payload.Data.TrafficSource);
                        return;
                    });
                var logsApi = App.Get<InstallerLogsApi>();
                logsApi.Send(log);
            });
        }
        
        private void Subscribe()
        {
            Validator?.OnError(message =>
            {
                App.Get<NavigationManager>().Shutdown(1);
            }); 
        }
    }
}
