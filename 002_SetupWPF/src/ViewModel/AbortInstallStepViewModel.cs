/*
 * Backs the abort confirmation page by building its localized labels and handling the abort
 * command. On abort it cancels the step queue, then goes one of two ways. A launch that is not an
 * install exits at once with code 1. An install launch removes its temp files, install settings
 * and shortcut, then starts the uninstall step. When that step finishes, the handler reports an
 * analytics event, logs the close and exits with code 1.
 */
using System;
using SetupWPF.Analytics;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Command;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Builders;
using SetupWPF.Model.GoogleAnalitics;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Navigation;

namespace SetupWPF.ViewModel
{
    public class AbortInstallStepViewModel : BindableBase
    {
        private string _abortInstallLbl;
        private string _abortLbl;
        private string _continueLbl;

        public string AbortInstallLbl
        {
            get { return _abortInstallLbl; }
            set { SetProperty(ref _abortInstallLbl, value); }
        }

        public string AbortLbl
        {
            get { return _abortLbl; }
            set { SetProperty(ref _abortLbl, value); }
        }

        public string ContinueLbl
        {
            get { return _continueLbl; }
            set { SetProperty(ref _continueLbl, value); }
        }
        
        public Command OnAbortButtonClick { get; private set; }
        public Command OnContinueButtonClick { get; private set; }

        public AbortInstallStepViewModel()
        {
            AbortInstallLbl = Localizer.Localize(LocalizationKeys.cancel_installation);
            AbortLbl = Localizer.Localize(LocalizationKeys.cancel_yes);
            ContinueLbl = Localizer.Localize(LocalizationKeys.cancel_no);

            OnAbortButtonClick = new Command(AbortButtonClick);
        }

        public void AbortButtonClick()
        {
            // The step queue is cancelled before either path below runs, so it is stopped whether
            // or not cleanup follows.
            StepsQueue.Cancel();

            // Only an Install launch gets the rollback below. Every other launch type exits with
            // code 1 straight away.
            if (App.Get<CommandLineArgs>().GetLaunchType() != AppLaunchType.Install)
            {
                App.Get<NavigationManager>().Shutdown(1);
                return;
            }

            // These three cleanup steps are started in this order, before the uninstall step.
            new RemoveTempFilesStep(new TempDestinationDirectory().Path).Execute();
            new RemoveInstallSettingsStep().Execute();
            new RemoveShortcutStep().Execute();

            var uninstallBraredexPlayStep = new UnInstallBraredexPlayStep(null);
            // Shutdown happens only inside this Finish handler, so the app keeps running until the
            // uninstall step raises Finish.
            uninstallBraredexPlayStep.Finish += (s, a) =>
            {
                var navigationManager = App.Get<NavigationManager>();

                // The label depends on the page shown before this one: GameThemeInprogress gives
                // AbortInstalling, and any other step gives AbortDownloading.
                var label = navigationManager.PreviousPage.Step == Step.GameThemeInprogress ? GAEvents.Label.AbortInstalling : GAEvents.Label.AbortDownloading;
                new GAEvent()
                    .WithCategory("Installation process")
                    .WithAction(GAEvents.Action.Installer)
                    .WithLabel(label)
                    .Send();

                LogInstallationAborted();
                navigationManager.Shutdown(1);
            };
            uninstallBraredexPlayStep.Execute();
        }

        /// <summary>
        /// Reports the close twice: an InstallClose log record to the installer log API, and an
        /// InstallClose event with no payload to the collector.
        /// </summary>
        private static void LogInstallationAborted()
        {
            App.Get<InstallerLogsApi>().Send(
                InstallerLogDto.CreateDefault().With(x => x.Type = LogType.InstallClose));
            App.Get<CollectorApi>().Send(EventName.InstallClose, null);
        }
    }
}
