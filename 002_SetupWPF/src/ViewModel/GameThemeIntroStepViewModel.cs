/*
 * Drives the themed intro screen shown while installer files download. The constructor fills the
 * title, description, image paths and a bulleted benefits list from the current installer theme,
 * then calls Run. Run hooks the download step's progress and error events and starts a background
 * poll. Progress events update ProgressValue and ProgressText through SetDownloadProgress, which
 * raises low values to a floor. When the download step reports IsDone, the poll navigates to the
 * in-progress step with the same PageContext. An error event instead tracks a fatal error and
 * shows the aborted-install step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Dtos;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Games;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Navigation;

namespace SetupWPF.ViewModel
{
    public class GameThemeIntroStepViewModel : BindableBase
    {
        public readonly PageContext Context;
        public readonly InstallerTheme Theme;
        /// <summary>
        /// Floor for displayed download progress: any reported value at or below it is shown as 5%.
        /// </summary>
        private const int MinProgressValue = 5;

        private string _titleText;
        private string _descriptionText;
        private string _path;
        private string _progressText;
        private string _animatingImagePath;
        private int _progressValue;
        private List<string> _benefits;

        public List<string> Benefits
        {
            get => _benefits;
            set => SetProperty(ref _benefits, value);
        }
        
        public int ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        public string ProgressText
        {
            get => _progressText;
            set => SetProperty(ref _progressText, value);
        }

        public string AnimatingImagePath
        {
            get => _animatingImagePath;
            set => SetProperty(ref _animatingImagePath, value);
        }

        public string Path
        {
            get => _path;
            set => SetProperty(ref _path, value);
        }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string DescriptionText
        {
            get => _descriptionText;
            set => SetProperty(ref _descriptionText, value);
        }

        public GameThemeIntroStepViewModel(PageContext context)
        {
            Context = context;
            Theme = GameThemeManager.Current;
            // Starts at 1, so the first ProgressText reads 1% until a progress event arrives and
            // lifts it to at least the floor.
            ProgressValue = 1;

            TitleText = Theme.Strings.Title;
            DescriptionText = Theme.Strings.Description;
            Path = Theme.Images.Intro.Href.NormilizeUriProtocol();
            AnimatingImagePath = Theme.Images.IntroAnimation.Href.NormilizeUriProtocol();
            ProgressText = $"{Theme.Strings.ProgressStatus}: {ProgressValue}%";

            // Each benefit title gets a bullet prefix; for example, a title "Fast" becomes "•
            // Fast".
            Benefits = Theme.Repeaters.InstallerBenefits.Select(x => "•  " + x.Strings.Title).ToList();
            // Run is called last, after every display property has been set from the theme.
            Run();
        }

        public void Run()
        {
            // Each call to Run adds another pair of handlers to the same download step.
            Context.DownloadFilesStep.OnProgress += x => SetDownloadProgress((int) x);
            // The as cast gives null for event args of any other type, and OnError's
            // null-conditional access then yields a null exception.
            Context.DownloadFilesStep.OnError += (a, b) => OnError(a, b as UnhandledExceptionEventArgs);

            Task.Factory.StartNew(() =>
            {
                // Polls every 250 ms on a task-pool thread and only navigates once the download
                // step reports it is done.
                while (!Context.DownloadFilesStep.IsDone)
                    Thread.Sleep(250);

                ShowInprogressStep();
            });
        }

        private void ShowInprogressStep()
        {
            App.Get<NavigationManager>().Show(Step.GameThemeInprogress, Context);
        }

        private void OnError(object sender, UnhandledExceptionEventArgs args)
        {
            Logger.LogError(sender.ToString());
            var exception = args?.ExceptionObject as Exception;
            // The tracker's return value becomes the aborted page's message, and restart is
            // forbidden while the original ProcessDto is kept.
            var reportId = App.Get<ErrorTracker>().Track(exception.AsError().Fatal());
            var newArgs = new PageContext
                {Message = reportId, ProcessDto = Context.ProcessDto, RestartForbidden = true};
            App.Get<NavigationManager>().Show(Step.InstallIsAborted, newArgs);
        }

        private void SetDownloadProgress(int progress)
        {
            // For example, a progress of 3 becomes 5 and shows "<status>: 5%", while 42 passes
            // through unchanged.
            if (progress <= MinProgressValue)
                progress = MinProgressValue;

            ProgressText = $"{Theme.Strings.ProgressStatus}: {progress}%";
            SetProgress(progress);
        }

        private void SetProgress(int progress)
        {
            ProgressValue = progress;
        }
    }
}
