/*
 * Backs a dialog offering to replace a store-packaged copy with the version already installed in
 * the folder recorded in the registry. The constructor reports a view event, reads that folder,
 * and sets the labels and the background from the current theme. The update command removes an
 * appx package through PowerShell, clears the store mark in the registry and shows the preloader.
 * It then starts a background thread that restores the shortcut, runs the close step and launches
 * the executable from the previous folder. The cancel command reports a click, shows the preloader
 * and exits with code 0. PageContext is the plain data object that pages receive.
 */
using System;
using System.Diagnostics;
using System.IO;
using SetupWPF.Analytics;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Command;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Games;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Localization;
using SetupWPF.Navigation;
using SetupWPF.Security;

namespace SetupWPF.ViewModel
{
    public class StoreVersionConvertationViewModel : BindableBase
    {
        private string _installAbortedLbl;
        private string _repeatButtonLbl;
        private string _launchButtonLbl;
        private string _installedFolderPrev;
        private string _errorGuidLbl;
        private bool _hasPrevious;
        private bool _isVisible;
        /// <summary>
        /// Starts true, and only Cancel clears it. RunPreviousVersion reads it to decide whether
        /// the launched program gets setup-file and launch-point arguments.
        /// </summary>
        private bool _remarketingEnabled = true;
        private string _backgroundPath;
        private bool _showLogo;

        /// <summary>
        /// Cached here because ConvertAndRun uses it to call RemoveStoreMark.
        /// </summary>
        private WindowsRegistry _registry;
        public string BackgroundPath
        {
            get => _backgroundPath;
            set => SetProperty(ref _backgroundPath, value);
        }

        public bool ShowLogo
        {
            get => _showLogo;
            set => SetProperty(ref _showLogo, value);
        }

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

        public Command OnPlayNowClick { get; private set; }
        public Command OnRepeatClick { get; private set; }

        public string InstallAbortedLbl
        {
            get { return _installAbortedLbl; }
            set { SetProperty(ref _installAbortedLbl, value); }
        }

        public string ErrorGuidLbl
        {
            get { return _errorGuidLbl; }
            set { SetProperty(ref _errorGuidLbl, value); }
        }

        public string RepeatButtonLbl
        {
            get { return _repeatButtonLbl; }
            set { SetProperty(ref _repeatButtonLbl, value); }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public StoreVersionConvertationViewModel(PageContext context)
        {
            // context.ProcessDto.Destination is dereferenced here, so a null context, or one
            // without these set, throws before anything else runs.
            Logger.Log("StoreVersionConvertationViewModel " + context.ProcessDto.Destination.Path);
            var gaEventDto = new GAEventDto()
            {
                EventCategory = "[MSPPAlreadyExists.DialogueWindow]",
                EventAction = string.Empty,
                EventLabel = "[DialogueWindow.Show]"
            };
            App.Get<CollectorApi>().Send(EventName.MSPPConvertationWindowView, gaEventDto.ToJson());
            _registry = App.Get<WindowsRegistry>();

            IsVisible = true;

            // The repeat button is wired to Cancel and the play-now button to ConvertAndRun.
            OnRepeatClick = new Command(Cancel);
            OnPlayNowClick = new Command(ConvertAndRun);

            RepeatButtonLbl = Localizer.Localize(LocalizationKeys.launch);
            LaunchButtonLbl = Localizer.Localize(LocalizationKeys.update);

            InstallAbortedLbl = Localizer.Localize(LocalizationKeys.installation_failed);
            ErrorGuidLbl = Localizer.Localize(LocalizationKeys.convert_and_launch_message);
            // This overwrites the launch text assigned above, so the repeat button shows the
            // cancel text, which matches its Cancel command.
            RepeatButtonLbl = Localizer.Localize(LocalizationKeys.cancel);

            _installedFolderPrev = App.Get<WindowsRegistry>().InstallData.InstalledFolder;
            // HasPrevious is true whenever the registry returns any folder value, even an empty
            // string.
            HasPrevious = _installedFolderPrev != null;

            var theme = GameThemeManager.Current;

            BackgroundPath = theme.Images.GameArt.Href.NormilizeUriProtocol();
            ShowLogo = false;
        }

        private void ConvertAndRun()
        {
            var gaEventDto = new GAEventDto()
            {
                EventCategory = "[MSPPAlreadyExists.DialogueWindow.Update.Button]",
                EventAction = "[Click]",
                EventLabel = string.Empty
            };
            App.Get<CollectorApi>().Send(EventName.MSPPConvertationWindowUpdate, gaEventDto.ToJson());
            // This call blocks until PowerShell exits. If PowerShell fails to start, LaunchProcess
            // only logs the error, so the registry change and the navigation below still run.
            LaunchProcess("powershell.exe", "get-appxpackage BraredexGlobal.RaidShadowLegends | remove-appxpackage");
            _registry.RemoveStoreMark();
            App.Get<NavigationManager>().Show(Step.Preloader, new PageContext());
            // The relaunch work runs on a new thread, which leaves the UI thread free to show the
            // preloader while it waits.
            new System.Threading.Thread(RunPreviousVersion).Start();
        }

        /// <summary>
        /// Starts the program through the shell with a hidden window and waits for it to exit. Any
        /// exception is logged by its message and swallowed, so callers never see a failure.
        /// </summary>
        private static void LaunchProcess(string fileName, string args)
        {
            try
            {
                var start = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    CreateNoWindow = false,
                    Arguments = args,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = fileName
                };
                Process.Start(start).WaitForExit();
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
            }
        }

        private void Cancel()
        {
            // Clears the flag that RunPreviousVersion reads before it builds the launch arguments.
            _remarketingEnabled = false;
            var gaEventDto = new GAEventDto()
            {
                EventCategory = "[MSPPAlreadyExists.DialogueWindow.Cancel.Button]",
                EventAction = "[Click]",
                EventLabel = string.Empty
            };
            App.Get<CollectorApi>().Send(EventName.MSPPConvertationWindowCancel, gaEventDto.ToJson());
            App.Get<NavigationManager>().Show(Step.Preloader, new PageContext());
            // Exits with code 0, unlike the abort paths, which exit with 1.
            App.Get<NavigationManager>().Shutdown(0);
        }

        private void RunPreviousVersion()
        {
            try
            {
                // A shortcut failure is logged and does not stop the close step or the launch that
                // follow.
                var addShortcutStep = new AddShortcutStep(_installedFolderPrev);
                addShortcutStep.Execute();
            }
            catch (Exception exception)
            {
                Logger.LogError(exception.Message);
            }

            // The close step receives the previous folder and the registry's migration flag.
            // Everything after it happens in its Finish handler.
            var closeApplicationStep = new CloseApplicationStep(_installedFolderPrev, App.Get<WindowsRegistry>().IsMigratedBraredexPlay());
            closeApplicationStep.Finish += delegate
            {
                var path = Path.Combine(_installedFolderPrev, Properties.Resources.ExecutableFileNameWithExtension);
                Logger.Log("pathToBraredexPlay: " + path);
                // If the previous folder holds no executable, the app exits with code 1 without
                // launching anything.
                if (!File.Exists(path))
                {
                    App.Get<NavigationManager>().Shutdown(1);
                    return;
                }

                var setupFile = WindowsPrincipalManager.GetSetupPath();
                var gaParams = " -launch-point=\"[Page.AppExists][Button.Launch]\"";
                // With the flag set and a setup path S, args becomes ` -setup-file="S"
                // -launch-point="[Page.AppExists][Button.Launch]"`. With the flag cleared, no
                // arguments are passed.
                var args = _remarketingEnabled
                    ? $" -setup-file=\"{setupFile}\"" + gaParams
                    : string.Empty;
                // Launching as the desktop user is tried first. If that returns false, it retries
                // with the current privileges, passing the folder and the file name separately.
                if (!ProcessStarter.RunAsDesktopUser(path, args))
                {
                    Logger.Log("Run as desktopUser failed.");
                    ProcessStarter.RunWithCurrentPrivileges(_installedFolderPrev, Properties.Resources.ExecutableFileNameWithExtension, args);
                }

                // Exits with code 0 after either launch attempt, whatever the fallback's result.
                App.Get<NavigationManager>().Shutdown(0);
            };

            closeApplicationStep.Execute();
        }
    }

    /// <summary>
    /// A plain set of fields handed to a page through NavigationManager.Show. ConvertAndRun and
    /// Cancel pass a new, empty instance, so every field there is null or false.
    /// </summary>
    public class PageContext
    {
        public Model.Dtos.InstallationProcessDto ProcessDto;
        public Model.Steps.IProcessStepAsync DownloadFilesStep;
        public string Message;
        public string Title;
        public bool RestartForbidden;
        public bool IsInstallerOutdated;
        public bool IsLocationChanged;
        public bool ConvertationRequired;
        public bool LaunchFromMsConvertedVersion;
    }
}
