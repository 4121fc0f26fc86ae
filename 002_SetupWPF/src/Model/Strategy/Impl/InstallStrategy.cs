/*
 * Drives the installation with UI. It shows the preloader, builds the process DTO, initializes
 * localization and checks the internet validator, then runs a queue that fetches bundle info and
 * theme content. After that queue it checks the remaining validators and moves to the next install
 * page. The constructor binds validators by position to abort, convert and link handlers, and
 * keeps the first apart so it is checked before any network step. API step failures cancel the
 * queue and show an aborted page with an error code, while new installs start the download in the
 * background and pass its step on in the PageContext.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SetupWPF.Analytics;
using SetupWPF.Analytics.Mappers;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Dtos;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.GoogleAnalitics;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Model.Validation;
using SetupWPF.Navigation;
using SetupWPF.ViewModel;

namespace SetupWPF.Model.Strategy.Impl
{
    public class InstallStrategy : IAppLaunchStrategy
    {
        public readonly ILaunchValidator InternetConnectionValidator;

        public readonly IProcessDtoBuilder ProcessDtoBuilder;

        public readonly IList<ILaunchValidator> Validators;

        public readonly NavigationManager Navigation = App.Get<NavigationManager>();

        /// <summary>
        /// Built in Invoke and put into every PageContext created here, so the abort pages and next
        /// pages receive the same DTO.
        /// </summary>
        public InstallationProcessDto Dto;

        public InstallStrategy(IProcessDtoBuilder builder, IList<ILaunchValidator> validators)
        {
            ProcessDtoBuilder = builder;

            // Needs at least four validators; fewer makes the indexer throw. Index 0 is the
            // internet check, and indexes 1, 2 and 3 map to ConvertToStandalone, AbortInstall and
            // AbortAndGoToLink.
            validators[0]?.OnError(AbortOnNoInternet);
            validators[1]?.OnError(ConvertToStandalone);
            validators[2]?.OnError(AbortInstall);
            validators[3]?.OnError(AbortAndGoToLink);

            InternetConnectionValidator = validators[0];
            Validators = validators;
            // Removes the internet validator so IsValid does not check it a second time. This
            // changes the caller's list, which now starts with the former index 1.
            Validators.RemoveAt(0);
        }

        /// <summary>
        /// async void: Invoke returns to its caller at the first await, and no caller can observe
        /// exceptions thrown after that point.
        /// </summary>
        public async void Invoke()
        {
            App.Get<NavigationManager>().Show(Step.Preloader, new PageContext());

            Dto = ProcessDtoBuilder.Build();
            // An upgrade with UI that was launched from the converted version aborts with the
            // same_version_installed message before any step runs.
            if (Dto.IsUpgradeModeWithUI && App.Get<CommandLineArgs>().LaunchFromMsConvertedVersion())
            {
                AbortInstall(Localizer.Localize(LocalizationKeys.same_version_installed));
                return;
            }

            var creator = new ProcessStepCreator(Dto);
            // Localization runs synchronously here, before the internet check, so the no-internet
            // page below can localize its title and text.
            creator.Get(ProcessStep.InitializeLocalizer).Execute();

            if (!InternetConnectionValidator.Validate())
            {
                AbortOnNoInternet(string.Empty);
                return;
            }

            var getBundle = creator.Get(ProcessStep.GetBundleInfo);
            var initializeGameThemeContentStep = creator.Get(ProcessStep.InitializeGameThemeContent);
            
            // Either API step failing calls OnApiError, which cancels the queue and shows the
            // aborted page.
            getBundle.OnError += OnApiError;
            initializeGameThemeContentStep.OnError += OnApiError;

            var updateFramework = creator.Get(ProcessStep.UpdateFramework);
            await new StepsQueue()
                .Then(getBundle)
                .Then(initializeGameThemeContentStep)
                .Then<ClearIconsCacheStep>()
                .Then(updateFramework)
                .Finally(() =>
                {
                    // The remaining validators (former indexes 1–3) are checked here. On a failure
                    // this block returns without navigating.
                    if (!IsValid())
                        return;

                    SendInstallStartedEvent();

                    IProcessStepAsync downloadFiles = null;
                    // Upgrades with UI skip the download. For new installs the download starts
                    // without being awaited, so it runs while the next page is shown.
                    if (!Dto.IsUpgradeModeWithUI)
                    {
                        var link = App.Get<AppVersionManager>().RelevantBundle.BundleLink;
                        downloadFiles = creator.GetAsync(ProcessStep.DownloadFiles, link);
                        downloadFiles?.ExecuteAsync();
                    }

                    var pageContext = new PageContext
                    {
                        ProcessDto = Dto,
                        DownloadFilesStep = downloadFiles
                    };

                    var nextStep = NextStep(downloadFiles);
                    
                    App.Get<NavigationManager>().Show(nextStep, pageContext);
                })
                .ExecuteAsync();
            
        }

        private Step NextStep(IProcessStepAsync downloadFiles)
        {
            // && binds tighter than ||. An upgrade with UI, or a new install whose download has
            // already finished, goes to the in-progress page; any other case goes to the install
            // page.
            if (Dto.IsUpgradeModeWithUI || downloadFiles != null && downloadFiles.IsDone)
                return Step.GameThemeInprogress;

            return Step.GameThemeInstall;
        }

        private void AbortAndGoToLink(string message)
        {
            // Reuses the aborted page, with IsInstallerOutdated set in its context.
            var pageContext = new PageContext {Message = message, ProcessDto = Dto, IsInstallerOutdated = true};
            ShowInstallIsAbortedStep(pageContext);
        }

        private void AbortInstall(string message)
        {
            // Sends the analytics event before showing the already-installed page, which forbids
            // restarting.
            var analyticsEvent = new CollectorApi.EventParameters
            {
                EventName = EventName.ApplicationExists,
                Category = "[Window.UserAccountControl][Button.AllowApp]",
                Action = "[Click]",
                Label = "[Page.AppExists][Show]"
            };
            App.Get<CollectorApi>().Send(analyticsEvent);

            var pageContext = new PageContext
            {
                Message = message,
                ProcessDto = Dto,
                RestartForbidden = true,
                Title = Localizer.Localize(LocalizationKeys.something_went_wrong_title)
            };
            ShowGameAlreadyInstalled(pageContext);
        }

        private void ConvertToStandalone(string message)
        {
            // Shows the aborted page with ConvertationRequired set and a localized title.
            var pageContext = new PageContext
            {
                ProcessDto = Dto, Title = Localizer.Localize(LocalizationKeys.something_went_wrong_title),
                ConvertationRequired = true
            };
            ShowInstallIsAbortedStep(pageContext);
        }

        private void AbortOnNoInternet(string message)
        {
            // Takes its title and text from the no-internet localization keys and allows a
            // restart.
            var pageContext = new PageContext
            {
                Title = Localizer.Localize(LocalizationKeys.no_internet_connection_title),
                Message = Localizer.Localize(LocalizationKeys.no_internet_connection),
                ProcessDto = Dto,
                RestartForbidden = false
            };

            ShowInstallIsAbortedStep(pageContext);
        }

        private bool IsValid()
        {
            foreach (var validator in Validators)
            {
                var isValidated = validator.Validate();
                
                // Logs each validator's result, so the log shows which check stopped the install.
                Logger.Log($"{validator.GetType()}, Validated:{isValidated}");
                
                if (!isValidated)
                    return false;
            }

            return true;
        }

        private void OnApiError(object sender, EventArgs e)
        {
            // Cancels the whole queue first. The code returned by ErrorTracker.Track, for an
            // exception built from sender.ToString(), is appended to the localized message.
            StepsQueue.Cancel();
            Logger.Log("OnApiError");
            var errorCode = App.Get<ErrorTracker>().Track(new Exception(sender.ToString()).AsError());
            var pageContext = new PageContext();
            pageContext.Message = $"{Localizer.Localize(LocalizationKeys.something_went_wrong)} \n\n {Localizer.Localize(LocalizationKeys.error_code)} {errorCode}";
            pageContext.ProcessDto = Dto;
            pageContext.RestartForbidden = false;
            pageContext.Title = Localizer.Localize(LocalizationKeys.something_went_wrong_title);

            ShowInstallIsAbortedStep(pageContext);
        }

        private void SendInstallStartedEvent()
        {
            // Runs on a pool thread that is not awaited, so sending analytics does not delay
            // navigation. Upgrades send only the update event and a ForceUpdate log, then return.
            Task.Run(() =>
            {
                if (Dto.IsUpgradeModeWithUI)
                {
                    App.Get<CollectorApi>().Send(EventName.StartUpdateWithUi);
                    var updateLog = InstallerLogDto.CreateDefault()
                        .With(x => x.Type = LogType.AppUpdate)
                        .With(x => x.UpdateType = UpdateType.ForceUpdate)
                        .With(x => x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto());
                    App.Get<InstallerLogsApi>().Send(updateLog);
                    return;
                }

                // The extra first-install event is sent only when the payload marks this as the
                // first unique launch with the current ad; the regular start event follows in
                // every case.
                if (Payload.FirstUniqueLaunchWithCurrentAd)
                {
                    var firstInstallEvent = new CollectorApi.EventParameters
                    {
                        EventName = EventName.FirstStartInstall,
                        Category = "[Window.UserAccountControl][Button.AllowApp]",
                        Action = "[Click]",
                        Label = "[Page.InstallConfirmation][Show]",
                        AnalyticalCustomData = Payload.Data?.AnalyticalCustomData
                    };
                    App.Get<CollectorApi>().Send(firstInstallEvent);
                }

                var analyticsEvent = new CollectorApi.EventParameters
                {
                    EventName = EventName.StartInstall,
                    Category = "[Window.UserAccountControl][Button.AllowApp]",
                    Action = "[Click]",
                    Label = "[Page.InstallConfirmation][Show]",
                    AnalyticalCustomData = Payload.Data?.AnalyticalCustomData
                };
                App.Get<CollectorApi>().Send(analyticsEvent);
                var installerLog = InstallerLogDto.CreateDefault()
                    .With(x => x.Type = LogType.InstallStart)
                    .With(x => x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto());
                App.Get<InstallerLogsApi>().Send(installerLog);
                // After the collector event and the installer log, the start is also reported as a
                // GA event.
                new GAEvent().WithCategory("Installation process").WithAction(GAEvents.Action.Installer)
                    .WithLabel(GAEvents.Label.InstallStarted).Send();
            });
        }

        private void ShowInstallIsAbortedStep(PageContext context)
        {
            App.Get<NavigationManager>().Show(Step.InstallIsAborted, context);
        }

        private void ShowGameAlreadyInstalled(PageContext context)
        {
            App.Get<NavigationManager>().Show(Step.GameAlreadyInstalled, context);
        }
    }
}
