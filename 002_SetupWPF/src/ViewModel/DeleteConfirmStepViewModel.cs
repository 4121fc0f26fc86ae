/*
 * Drives the uninstall confirmation page. The two radio commands set the chosen uninstall mode.
 * Confirm copies that mode into the shared process data and navigates on, while reject ends the
 * app. When content is kept, the flow goes straight to the deletion page and the uninstall event
 * is sent from here, because the questionnaire page, which sends its own event, is skipped. Any
 * other mode goes through the questionnaire first.
 */
namespace SetupWPF.ViewModel
{
    using System;
    using System.Linq;
    using Analytics;
    using Analytics.Mappers;
    using Base.Bindable;
    using Base.Command;
    using Base.Extensions;
    using Base.LoC;
    using Model.Localization;
    using Model.Payloads;
    using Model.UnInstall;
    using Navigation;

    public class DeleteConfirmStepViewModel : BindableBase
    {
        private readonly PageContext _context;

        private string _deleteQuestionText;
        private string _confirmText;
        private string _rejectText;
        private string _keepContentText;
        private string _deleteAllText;
        private string _uninstallText;
        /// <summary>
        /// Holds the enum's default until one of the radio commands sets it. ConfirmClick reads
        /// this field directly, so whatever it holds at confirm time is what gets stored and routed
        /// on.
        /// </summary>
        private UninstallMode _uninstallMode;

        public UninstallMode UninstallModeValue
        {
            get => _uninstallMode;
            set => SetProperty(ref _uninstallMode, value);
        }

        public string DeleteQuestionText
        {
            get => _deleteQuestionText;
            set => SetProperty(ref _deleteQuestionText, value);
        }

        public string KeepContentText
        {
            get => _keepContentText;
            set => SetProperty(ref _keepContentText, value);
        }

        public string DeleteAllText
        {
            get => _deleteAllText;
            set => SetProperty(ref _deleteAllText, value);
        }

        public string UninstallText
        {
            get => _uninstallText;
            set => SetProperty(ref _uninstallText, value);
        }

        public string ConfirmText
        {
            get => _confirmText;
            set => SetProperty(ref _confirmText, value);
        }

        public string RejectText
        {
            get => _rejectText;
            set => SetProperty(ref _rejectText, value);
        }

        public Command OnConfirmClick { get; private set; }
        public Command OnRejectClick { get; private set; }
        /// <summary>
        /// SelectDelete maps to LeaveContent, not to full removal; full removal is bound to
        /// OnFullDeleteRbClick.
        /// </summary>
        public Command OnDeleteRbClick { get; private set; }
        public Command OnFullDeleteRbClick { get; private set; }

        public DeleteConfirmStepViewModel(PageContext context)
        {
            _context = context;
            OnConfirmClick = new Command(ConfirmClick);
            OnRejectClick = new Command(RejectClick);
            OnDeleteRbClick = new Command(SelectDelete);
            OnFullDeleteRbClick = new Command(SelectDeleteFull);
            DeleteQuestionText = Localizer.Localize(LocalizationKeys.uninstallApp);
            KeepContentText = Localizer.Localize(LocalizationKeys.keepContentTwoLines);
            DeleteAllText = Localizer.Localize(LocalizationKeys.deleteAll);
            UninstallText = Localizer.Localize(LocalizationKeys.uninstall);
            ConfirmText = Localizer.Localize(LocalizationKeys.delete_yes);
            RejectText = Localizer.Localize(LocalizationKeys.delete_no);
        }

        public void ConfirmClick()
        {
            // Stored on the shared ProcessDto before navigating, because the deletion page reads
            // UninstallMode from this same context to decide whether its backup steps are queued.
            _context.ProcessDto.UninstallMode = _uninstallMode;
            // For example, LeaveContent goes directly to DeleteProcess. All, or any other value,
            // goes to DeleteQuestionary, which navigates to DeleteProcess after its survey is
            // submitted.
            var nextStep = _uninstallMode == UninstallMode.LeaveContent
                ? Step.DeleteProcess
                : Step.DeleteQuestionary;

            if (_uninstallMode == UninstallMode.LeaveContent)
            {
                // Only the keep-content route sends the event here; the other route sends it from
                // the questionnaire page, so each route reports once.
                SendEvent();
            }

            App.Get<NavigationManager>().Show(nextStep, _context);
        }

        /// <summary>
        /// Sends a collector event and then an installer log marked KeepData. Both sends run on the
        /// calling thread before navigation, so a slow send delays the page change. Every exception
        /// is swallowed, so a reporting failure never blocks the uninstall.
        /// </summary>
        private void SendEvent()
        {
            try
            {
                // Null when the payload, the UUID list or its first entry is missing.
                var analyticsUuid = Payload.Data?.GoogleAnalyticsUUID?.FirstOrDefault();
                // Same shape as the questionnaire's payload, with all survey flags false. prop24
                // is a fixed reason text escaped by Uri.EscapeDataString, so each space becomes
                // %20.
                var data = new
                {
                    prop6 = analyticsUuid,
                    Prop7 = false,
                    Prop8 = false,
                    Propr9 = false,
                    Prop10 = false,
                    prop24 = Uri.EscapeDataString("Keep all data (for reinstallation)")
                };
                var dataJson = data.ToJson();

                App.Get<CollectorApi>().Send(EventName.UninstallApplication, dataJson);
                
                var installerLogDto = InstallerLogDto.CreateDefault()
                    .With(x => x.Type = LogType.AppUninstall)
                    .With(x => x.UninstallType = UninstallType.KeepData)
                    .With(x => x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto());

                App.Get<InstallerLogsApi>().Send(installerLogDto);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void RejectClick()
        {
            // Ends the app without touching the shared mode or starting any step.
            App.Get<NavigationManager>().Shutdown();
        }

        public void SelectDelete()
        {
            UninstallModeValue = UninstallMode.LeaveContent;
        }

        public void SelectDeleteFull()
        {
            UninstallModeValue = UninstallMode.All;
        }
    }
}
