/*
 * Prepares the page shown when installation fails, choosing one of three setups from the
 * PageContext. A launch from the converted store version gets a message-only view. An outdated
 * installer gets a download prompt. Otherwise the normal failure view offers a retry and, when a
 * previous install folder is recorded and no store switch was passed, a button to launch that
 * previous version. Retry restarts the current executable with elevation and exits. Launching the
 * previous version shows the preloader, closes the running application on a separate thread, and
 * then starts the old executable. Constructor errors are logged, and the page keeps whatever was
 * set before the failure.
 */
namespace SetupWPF.ViewModel
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Base.Bindable;
    using Base.Command;
    using Base.Extensions;
    using Base.LoC;
    using Base.Logging;
    using Base.Managers;
    using Model.Games;
    using Model.Games.Composites;
    using Model.Install.Steps;
    using Model.Localization;
    using Navigation;
    using Properties;
    using Security;

    public class InstallIsAbortedStepViewModel : BindableBase
    {
        private readonly PageContext _context;

        private string _installAbortedLbl;
        private string _repeatButtonLbl;
        private string _launchButtonLbl;
        /// <summary>
        /// Read from the registry only in Init. A null value hides the launch button, and
        /// RunPreviousVersion builds its paths from this value.
        /// </summary>
        private string _installedFolderPrev;
        private string _errorGuidLbl;
        private bool _hasPrevious;
        private bool _isVisible;
        private bool _showLogo;
        private string _backgroundPath;

        public string LaunchButtonLbl
        {
            get => _launchButtonLbl;
            set => SetProperty(ref _launchButtonLbl, value);
        }

        public bool HasPrevious
        {
            get => _hasPrevious;
            set => SetProperty(ref _hasPrevious, value);
        }

        public bool ShowLogo
        {
            get => _showLogo;
            set => SetProperty(ref _showLogo, value);
        }

        public Command OnPlayNowClick { get; private set; }

        public string InstallAbortedLbl
        {
            get => _installAbortedLbl;
            set => SetProperty(ref _installAbortedLbl, value);
        }

        public string ErrorGuidLbl
        {
            get => _errorGuidLbl;
            set => SetProperty(ref _errorGuidLbl, value);
        }

        public string RepeatButtonLbl
        {
            get => _repeatButtonLbl;
            set => SetProperty(ref _repeatButtonLbl, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public string BackgroundPath
        {
            get => _backgroundPath;
            set => SetProperty(ref _backgroundPath, value);
        }

        public Command OnRepeatClick { get; private set; }

        public InstallIsAbortedStepViewModel(PageContext context)
        {
            Logger.Log($"InstallIsAbortedStepViewModel {context.ProcessDto.Destination.Path}");

            // The order of checks decides precedence: if both flags are true, only InitConvertedMs
            // runs. On that path no command is created, so neither the retry nor the launch
            // command exists.
            try
            {
                _context = context;
                // Computed before branching, so all three setups share the same background.
                BackgroundPath = GetBackground();
                ShowLogo = false;

                if (_context.LaunchFromMsConvertedVersion)
                {
                    InitConvertedMs();
                    return;
                }

                if (_context.IsInstallerOutdated)
                {
                    InitInstallerOutdated();
                    return;
                }

                Init();
            }
            catch (Exception e)
            {
                Logger.LogError($"[InstallIsAbortedStepViewModel] {e.StackTrace}");
            }

        }

        /// <summary>
        /// Walks the theme, then Images, GameArt and Href, logging the first link that is null and
        /// returning an empty string. Any exception also yields an empty string, so the page still
        /// opens without a background.
        /// </summary>
        private string GetBackground()
        {
            try
            {
                InstallerTheme theme = GameThemeManager.Current;
                if (theme == null)
                {
                    Logger.LogError($"[InstallIsAbortedStepViewModel] GameThemeManager.Current is null");
                    return string.Empty;
                }
                if (theme.Images == null)
                {
                    Logger.LogError($"[InstallIsAbortedStepViewModel] GameThemeManager.Current.Images is null");
                    return string.Empty;
                }
                if (theme.Images.GameArt == null)
                {
                    Logger.LogError($"[InstallIsAbortedStepViewModel] GameThemeManager.Current.Images.GameArt is null");
                    return string.Empty;
                }
                if (theme.Images.GameArt.Href == null)
                {
                    Logger.LogError($"[InstallIsAbortedStepViewModel] GameThemeManager.Current.Images.GameArt.Href is null");
                    return string.Empty;
                }
                return theme.Images.GameArt.Href.NormilizeUriProtocol();
            }
            catch (Exception x)
            {
                Logger.LogError($"[InstallIsAbortedStepViewModel] {x.Message}");
                return string.Empty;
            }
        }

        private void InitConvertedMs()
        {
            ErrorGuidLbl = _context.Message;
            // A non-empty title from the context wins; otherwise the generic failure text is
            // shown.
            InstallAbortedLbl = !string.IsNullOrEmpty(_context.Title) ? _context.Title : Localizer.Localize(LocalizationKeys.installation_failed);
            IsVisible = false;
            HasPrevious = false;
        }

        private void InitInstallerOutdated()
        {
            // In this mode the repeat button opens the download page instead of retrying.
            OnRepeatClick = new Command(GoToLink);
            RepeatButtonLbl = Localizer.Localize(LocalizationKeys.download);
            InstallAbortedLbl = Localizer.Localize(LocalizationKeys.installer_version_is_outdated_title);
            ErrorGuidLbl = Localizer.Localize(LocalizationKeys.installer_version_is_outdated);
            IsVisible = true;
            HasPrevious = false;
        }

        private void Init()
        {
            _installedFolderPrev = App.Get<WindowsRegistry>().InstallData.InstalledFolder;
            Logger.Log($"_installedFolderPrev {_installedFolderPrev}");

            OnRepeatClick = new Command(RepeatClick);
            OnPlayNowClick = new Command(ReopenPreviusVersion);
            RepeatButtonLbl = Localizer.Localize(LocalizationKeys.try_again);
            LaunchButtonLbl = Localizer.Localize(LocalizationKeys.launch);
            InstallAbortedLbl = !string.IsNullOrEmpty(_context.Title) ? _context.Title : Localizer.Localize(LocalizationKeys.installation_failed);

            // For example, a recorded folder with no store switch shows the launch button. With
            // the store switch present, the button stays hidden even when a folder is recorded.
            var hasStoreSwitch = App.Get<CommandLineArgs>().HasStoreSwitch();

            ErrorGuidLbl = _context.Message;
            // The retry button is hidden when the context forbids a restart.
            IsVisible = !_context.RestartForbidden;
            HasPrevious = _installedFolderPrev != null && !hasStoreSwitch;
        }

        public void RepeatClick()
        {
            RunAsAdministrator();
        }

        private void ReopenPreviusVersion()
        {
            // The preloader is shown first with a fresh context. The close-and-launch work runs on
            // its own thread, so the calling thread is not held while the old application closes.
            App.Get<NavigationManager>().Show(Step.Preloader, new PageContext());

            new Thread(() => { RunPreviousVersion(); }).Start();
        }
        /// <summary>
        /// Builds the path from the current directory plus the module name, falling back to the
        /// module's full file name when no such file exists there. It starts that path through the
        /// shell with the runas verb. The process exits with code 0 whether the start succeeds or
        /// throws, for example when the elevation prompt is declined.
        /// </summary>
        private void RunAsAdministrator()
        {
            string FilePath = Environment.CurrentDirectory;
            string FileName = Process.GetCurrentProcess().
                              MainModule.ModuleName;
            FilePath = FilePath + "\\" + FileName;
            if (!System.IO.File.Exists(FilePath))
            {
                FilePath = Process.GetCurrentProcess().
                           MainModule.FileName;
            }
            var processInfo = new ProcessStartInfo
            {
                UseShellExecute = true,
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = FilePath,
                Verb = "runas"
            };
            try
            {
                Process.Start(processInfo);
            }
            catch (Exception)
            {
                Environment.Exit(0);
            }
            Environment.Exit(0);
        }

        private void GoToLink()
        {
            // Opens the fixed download address through the shell, then shuts the app down.
            Process.Start("https://launcher.example/en/play/");
            App.Get<NavigationManager>().Shutdown();
        }

        private void RunPreviousVersion()
        {
            var closeProcessStep = new CloseApplicationStep(_installedFolderPrev,
                    App.Get<WindowsRegistry>().IsMigratedBraredexPlay());

            // All follow-up work runs in the Finish handler, after the close step completes. If
            // the executable is missing from the previous folder, the app shuts down with code 1
            // and nothing is launched.
            closeProcessStep.Finish += (sender, Args) =>
            {
                string pathToBraredexPlay = Path.Combine(_installedFolderPrev, Resources.ExecutableFileNameWithExtension);
                Logger.Log($"pathToBraredexPlay: {pathToBraredexPlay}");

                if (!System.IO.File.Exists(pathToBraredexPlay))
                {
                    App.Get<NavigationManager>().Shutdown(1);
                    return;
                }

                string setupFile = WindowsPrincipalManager.GetSetupPath();

                string launchSwitch = " -launch-point=\"[Page.AppExists][Button.Launch]\"";
                // For example, a setup path of C:\x\setup.exe yields  -setup-file="C:\x\setup.exe"
                // followed by the launch-point switch, each with a leading space so they can be
                // appended directly.
                string startupArgs = $" -setup-file=\"{setupFile}\"{launchSwitch}";


                // Tries to start the executable as the desktop user first. If that returns false,
                // it falls back to current privileges, passing the folder and file name
                // separately. The shutdown below runs whatever the fallback's outcome.
                if (!ProcessStarter.RunAsDesktopUser(pathToBraredexPlay, startupArgs))
                {
                    Logger.Log($"Run as desktopUser failed.");
                    ProcessStarter.RunWithCurrentPrivileges(_installedFolderPrev, Resources.ExecutableFileNameWithExtension,
                        startupArgs);
                }
                
                App.Get<NavigationManager>().Shutdown();
                
            };

            // The Finish handler is attached above, before Execute is called.
            closeProcessStep.Execute();
        }
    }
}
