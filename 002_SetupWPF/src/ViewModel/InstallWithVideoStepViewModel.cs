/*
 * Runs the install-with-video step. The constructor takes the theme's slider video links in high,
 * medium and low order and reads the start-sound setting from the payload. It then subscribes to
 * the download step's progress and error events, where progress updates ProgressValue and
 * ProgressText with a floor of MinProgressValue. A background task polls the download step every
 * 250 ms. Once the step is done, the task resets progress to the floor, switches the label to
 * ProgressStatusLast and calls RunSteps.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model;
using SetupWPF.Model.Dtos;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Games;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Model.Payloads;
using SetupWPF.Navigation;


namespace SetupWPF.ViewModel
{
    public class InstallWithVideoStepViewModel : InprogressStepViewModel
    {
        private List<string> _videoLinks;
        private bool _playWithSound;

        public List<string> VideoLinks
        {
            get => _videoLinks;
            set => SetProperty(ref _videoLinks, value);
        }

        public bool PlayWithSound
        {
            get => _playWithSound;
            set => SetProperty(ref _playWithSound, value);
        }
        
        public InstallWithVideoStepViewModel(PageContext context)
        {
            Context = context;
            var videoLinks = GameThemeManager.Current.Links;
            
            VideoLinks = new List<string>
            {
                videoLinks.SliderVideoHigh,
                videoLinks.SliderVideoMedium,
                videoLinks.SliderVideoLow
            };
            
            PlayWithSound = Payload.PlaySoundOnStart;
            Context.DownloadFilesStep.OnProgress += x => SetDownloadProgress((int)x);
            Context.DownloadFilesStep.OnError += (a, b) => OnError(a, b as UnhandledExceptionEventArgs);

            Task.Factory.StartNew(() => 
            {
                while (!Context.DownloadFilesStep.IsDone)
                    Thread.Sleep(250);
                
                // Resets the bar to the floor and changes the label before RunSteps starts the
                // next phase.
                ProgressValue = (int)MinProgressValue;
                ProgressText = $"{Theme.Strings.ProgressStatusLast}: {ProgressValue}%";
                RunSteps();
            });
        }
        
        private void SetDownloadProgress(int progress)
        {
            if (progress <= MinProgressValue)
                progress = (int)MinProgressValue;

            ProgressText = $"{Theme.Strings.ProgressStatus}: {progress}%";
            SetProgress(progress);
        }

        private void SetProgress(int progress)
        {
            ProgressValue = progress;
        }

        private void OnError(object sender, UnhandledExceptionEventArgs args)
        {
            Logger.LogError(sender.ToString());
            // The current log text becomes the wrapper's message, and the original exception,
            // possibly null, becomes its inner exception, so the fatal report carries both.
            var exception = new Exception($"Log: {Logger.GetLog()}", args?.ExceptionObject as Exception);
            var reportId = App.Get<ErrorTracker>().Track(exception.AsError().Fatal());
            var newArgs = new PageContext {Message = reportId, ProcessDto = Context.ProcessDto, RestartForbidden = true};
            App.Get<NavigationManager>().Show(Step.InstallIsAborted, newArgs);
        }
    }

}
