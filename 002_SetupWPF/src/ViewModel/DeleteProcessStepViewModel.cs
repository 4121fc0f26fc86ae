/*
 * Runs the uninstall itself from a background-worker hook. It builds a set of steps from the
 * shared ProcessDto, orders them in a StepsQueue, and feeds progress and the current stage name to
 * bound properties. The UninstallMode chosen on the confirmation page decides whether two backup
 * steps are queued before files are removed. Step errors are collected in a buffer rather than
 * handled inline. The Finally callback reports the errors, if any, together with the log, and then
 * shuts the app down.
 */
namespace SetupWPF.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using Base.Bindable;
    using Base.LoC;
    using Base.Logging;
    using Base.Managers;
    using Model.Builders;
    using Model.ErrorHandle;
    using Model.Localization;
    using Model.Steps;
    using Model.UnInstall;
    using Navigation;

    public class DeleteProcessStepViewModel : BindableBase
    {
        /// <summary>
        /// SetUnInstallProgress clamps reported progress to the range 5–99, and the constructor
        /// starts the bar at 5.
        /// </summary>
        private const int MinProgressValue = 5;
        private const int ProgressMaxValue = 99;
        private readonly PageContext _context;

        private int _progressValue;

        public int ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        private string _DeleteStepName;
        public string DeleteStepName
        {
            get => _DeleteStepName;
            set => SetProperty(ref _DeleteStepName, value);
        }

        /// <summary>
        /// Resolved when the instance is created, before RunSteps uses it.
        /// </summary>
        protected readonly FileSystemAccessManager Acl = App.Get<FileSystemAccessManager>();

        /// <summary>
        /// Receives one line per step error; OnFinally treats a non-empty buffer as a failed
        /// uninstall.
        /// </summary>
        private readonly StringBuilder _errors = new StringBuilder();

        public DeleteProcessStepViewModel(PageContext context) : base(new BackgroundWorker())
        {
            _context = context;
            ProgressValue = MinProgressValue;
        }

        /// <summary>
        /// RunSteps is async void, so this returns at the queue's first yielding await, not when
        /// the uninstall ends; the flow finishes in OnFinally.
        /// </summary>
        protected override void DoBackgroundWork(object sender, DoWorkEventArgs e)
        {
            RunSteps();
        }
        private async void RunSteps()
        {
            DeleteStepName = Localizer.Localize(LocalizationKeys.deleting_braredex_play);

            // Access on the install path is granted before any step is created or run against it.
            Acl.GrantAcl(_context.ProcessDto.Destination.Path);

            var uninstallMode = _context.ProcessDto.UninstallMode;

            // Each Get builds a step bound to this ProcessDto. Run order comes only from the queue
            // below, not from the order of these calls; for example, removeShortcuts is created
            // before the backups but queued after them.
            var stepCreator = new ProcessStepCreator(_context.ProcessDto);

            var closeAppStep = stepCreator.Get(ProcessStep.CloseApplication);

            var tryRemoveService = stepCreator.Get(ProcessStep.TryRemoveService);

            var removeShortcuts = stepCreator.Get(ProcessStep.RemoveShortcuts);

            var backupUserDataStorageToTempStep = stepCreator.Get(ProcessStep.BackupUserDataStorageToTemp);

            var backupContentSteps = stepCreator.Get(ProcessStep.BackupContent);

            var removeUriSchemeStep = stepCreator.Get(ProcessStep.RemoveUriScheme);

            var unInstallstep = stepCreator.Get(ProcessStep.UnInstallBraredexPlay);

            var removeUserSettings = stepCreator.Get(ProcessStep.RemoveUserSettings);

            var removeInstallSettings = stepCreator.Get(ProcessStep.RemoveInstallSettings);

            var removeFilesStep = stepCreator.Get(ProcessStep.RemoveFiles);

            var cleanRegistryStep = stepCreator.Get(ProcessStep.CleanRegistry);

            var removeStoreStep = stepCreator.Get(ProcessStep.RemoveStoreStep);

            // These handlers only change the stage label. RemoveFiles is queued before
            // RemoveUriScheme, so the label moves from the temporary-files text back to the main
            // deleting text.
            removeUriSchemeStep.Start += (sender, args) =>
            {
                UpdateUnIstallStepText(Localizer.Localize(LocalizationKeys.deleting_braredex_play));
            };

            removeFilesStep.Start += (sender, args) =>
            {
                UpdateUnIstallStepText(Localizer.Localize(LocalizationKeys.deleting_temporary_files));
            };

            // The backups are added through ThenIf with a condition that is true only in
            // LeaveContent mode. They sit before RemoveFiles so the data is copied before files
            // are deleted. Closing the app and the service comes first of all.
            var queue = new StepsQueue()
                .Then(closeAppStep)
                .Then(tryRemoveService)

                .ThenIf(backupUserDataStorageToTempStep, uninstallMode == UninstallMode.LeaveContent)
                .ThenIf(backupContentSteps, uninstallMode == UninstallMode.LeaveContent)

                .Then(removeShortcuts)
                .Then(removeFilesStep)
                .Then(removeUriSchemeStep)
                .Then(unInstallstep)
                .Then(removeStoreStep)
                .Then(removeUserSettings)
                .Then(removeInstallSettings)
                .Then(cleanRegistryStep)
                .Finally(OnFinally)
                .OnProgress(SetUnInstallProgress)
                .OnError(OnError);

            await queue.ExecuteAsync();
        }

        /// <summary>
        /// For example, 0 becomes 5, 50 stays 50, and 100 becomes 99.
        /// </summary>
        private void SetUnInstallProgress(int progress)
        {
            var value = progress;
            if (value <= MinProgressValue) value = MinProgressValue;
            if (value >= ProgressMaxValue) value = ProgressMaxValue;
            SetProgress(value);
        }

        private void SetProgress(int progress)
        {
            ProgressValue = progress;
        }

        private void UpdateUnIstallStepText(string text)
        {
            DeleteStepName = text;
        }

        /// <summary>
        /// Called after the queue. If any error was collected, one exception combining the errors
        /// and the current log text is tracked. The shutdown runs in both cases.
        /// </summary>
        private void OnFinally()
        {
            if (_errors.Length > 0)
            {
                string error = $"Uninstall error: {_errors} {Logger.GetLog()}";

                App.Get<ErrorTracker>().Track(new Exception(error).AsError());
            }

            App.Get<NavigationManager>().Shutdown();
        }

        /// <summary>
        /// The error text comes from sender.ToString(), not from args. Each error is appended and
        /// logged at once.
        /// </summary>
        private void OnError(object sender, UnhandledExceptionEventArgs args)
        {
            var error = sender.ToString();
            _errors.AppendLine(error);
            Logger.Log(error);
        }
    }
}
