using System;
using System.Windows.Threading;
using SetupWPF.Base.Logging;
using SetupWPF.View;
using SetupWPF.ViewModel;

namespace SetupWPF.Navigation
{
    /// <summary>
    /// Shows the setup pages in the main window and ends the UI loop. Every call may come from any
    /// thread: the work is posted to the dispatcher given to Init, the one Dispatcher.Run runs in
    /// BootstrapperEngine.Run. Launches without UI never call Show, so no window is made for them.
    /// </summary>
    public class NavigationManager
    {
        private Dispatcher _dispatcher;

        // Typed by its WindowsBase base, so the class loads where no window is made (no UI launches).
        private DispatcherObject _window;

        public PageEntry CurrentPage { get; private set; }
        public PageEntry PreviousPage { get; private set; }

        /// <summary>
        /// The code of the first Shutdown to run; BootstrapperEngine.Run passes it to Engine.Quit
        /// once Dispatcher.Run returns.
        /// </summary>
        public int ShutdownCode { get; private set; }

        public void Init(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void Show(Step step, PageContext context = null)
        {
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ShowPage(step, context)));
        }

        /// <summary>
        /// Called after the page went back in the frame (BasePage.GoBack).
        /// </summary>
        public void SetPreviousPage()
        {
            CurrentPage = PreviousPage;
        }

        public void Shutdown()
        {
            Shutdown(0);
        }

        public void Shutdown(ExitCode exitCode)
        {
            Shutdown((int)exitCode);
        }

        public void Shutdown(int exitCode)
        {
            Logger.Log($"NavigationManager.Shutdown({exitCode})");

            // Operations still queued when the dispatcher shuts down are dropped, so a later
            // Shutdown does not overwrite the code of the first one. (Priority given: Mono's
            // Dispatcher lacks BeginInvoke(Delegate, params object[]).)
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ShutdownCode = exitCode;
                if (_window != null)
                {
                    CloseWindow();
                }

                _dispatcher.InvokeShutdown();
            }));
        }

        private void ShowPage(Step step, PageContext context)
        {
            Logger.Log($"Show step: {step}");

            var window = _window as MainWindow;
            if (window == null)
            {
                window = new MainWindow
                {
                    DataContext = new MainWindowViewModel(new MainWindowViewModel.State { NavigationManager = this })
                };
                _window = window;
                window.Show();
            }

            var page = CreatePage(step);
            page.SetContext(context);
            page.Initialize();
            window.PageContainer.ShowPage(page);

            PreviousPage = CurrentPage;
            CurrentPage = new PageEntry(step);
        }

        private void CloseWindow()
        {
            ((MainWindow)_window).Close();
        }

        private static BasePage CreatePage(Step step)
        {
            switch (step)
            {
                case Step.Preloader:
                    return new PreloaderStepPortrait();
                case Step.GameThemeInstall:
                    return new GameThemeInstallStepPortrait();
                case Step.GameThemeIntro:
                    return new GameThemeIntroStepPortrait();
                case Step.GameThemeInprogress:
                    return new GameThemeInprogressStepPortrait();
                case Step.GameThemeVideoProgress:
                    return new GameThemeVideoProgressStepPortrait();
                case Step.SelectInstallFolder:
                    return new SelectInstallFolderStepPortrait();
                case Step.AlreadyMobilePlayer:
                    return new AlreadyMobileStepPortrait();
                case Step.AbortInstall:
                    return new AbortInstallStepPortrait();
                case Step.InstallIsAborted:
                    return new InstallIsAbortedStepPortrait();
                case Step.GameAlreadyInstalled:
                    return new GameAlreadyInstalledStepPortrait();
                case Step.AntivirusQuestionary:
                    return new AntivirusQuestionaryStepPortrait();
                case Step.DeleteConfirm:
                    return new DeleteConfirmStepPortrait();
                case Step.DeleteQuestionary:
                    return new DeleteQuestionaryStepPortrait();
                case Step.DeleteProcess:
                    return new DeleteProcessStepPortrait();
                default:
                    throw new ArgumentOutOfRangeException(nameof(step), step, null);
            }
        }
    }
}
