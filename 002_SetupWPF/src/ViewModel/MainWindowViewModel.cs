/*
 * Backs the main window's title-bar buttons. Minimize only changes the bound window state, and the
 * close button's visibility follows CloseEnableEvent. Close depends on the page NavigationManager
 * is showing: uninstall pages clean up and exit, abort pages cancel the install and exit, and any
 * other page first shows the abort page instead of quitting.
 */
using System.Windows;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Command;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Base.Extensions;
using SetupWPF.Analytics;
using SetupWPF.Model;
using SetupWPF.Model.events;
using SetupWPF.Model.Steps;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Navigation;
using NavigationManager = SetupWPF.Navigation.NavigationManager;

namespace SetupWPF.ViewModel
{
    public class MainWindowViewModel : BindableBase
    {
        /// <summary>
        /// Dependencies handed in by the caller; CloseClick reads the current page through
        /// NavigationManager.
        /// </summary>
        public class State
        {
            public NavigationManager NavigationManager;
            public ProcessDto ProcessDto;
        }

        private readonly State _state;
        private WindowState _windowState;

        public Command OnMinimizeClick { get; private set; }
        public Command OnCloseClick { get; private set; }
        public bool IsCloseBtnVisible
        {
            get => isCloseBtnVisible;
            set => SetProperty(ref isCloseBtnVisible, value);
        }
        private bool isCloseBtnVisible = true;

        public MainWindowViewModel(State state)
        {
            _state = state;
            OnMinimizeClick = new Command(MinimizeClick);
            OnCloseClick = new Command(CloseClick);

            // Each CloseEnableEvent change is copied into IsCloseBtnVisible, which starts as true.
            CloseEnableEvent.OnChanged += isEnable => IsCloseBtnVisible = isEnable;
        }

        public WindowState CurrentWindowState
        {
            get => _windowState;
            set => SetProperty(ref _windowState, value);
        }

        public void MinimizeClick()
        {
            CurrentWindowState = WindowState.Minimized;
        }

        public void CloseClick()
        {
            // A page not listed below falls to the default branch, so closing from an ordinary
            // step only shows AbortInstall, and a second close from that page takes the abort
            // branch.
            switch (_state.NavigationManager.CurrentPage.Step)
            {
                case Step.DeleteConfirm:
                case Step.DeleteQuestionary:
                case Step.DeleteProcess:
                case Step.AntivirusQuestionary:
                    // Under a background update the app exits at once with Canceled, and none of
                    // the removal steps below run.
                    if (App.Get<CommandLineArgs>().GetLaunchType() == AppLaunchType.BackgroundUpdate)
                    {
                        App.Get<NavigationManager>().Shutdown(ExitCode.Canceled);
                    }
                    else
                    {
                        // Install settings and the shortcut are removed first. Shutdown is tied to
                        // the uninstall step's Finish event, so that handler is attached before
                        // Execute is called.
                        new RemoveInstallSettingsStep().Execute();
                        new RemoveShortcutStep().Execute();

                        UnInstallBraredexPlayStep unInstallBraredexPlayStep = new UnInstallBraredexPlayStep();
                        unInstallBraredexPlayStep.Finish += (s, a) =>
                        {
                            _state.NavigationManager.Shutdown(ExitCode.Canceled);
                        };

                        unInstallBraredexPlayStep.Execute();
                    }
                    break;
                case Step.AbortInstall:
                case Step.InstallIsAborted:
                case Step.GameAlreadyInstalled:
                    // The analytics event is sent only when the registry has the store flag, and
                    // store removal runs only when the command line has the store switch. Both
                    // checks come before the launch type is examined, so they also apply during a
                    // background update.
                    if (App.Get<WindowsRegistry>().HasStoreFlag())
                    {
                        var gaEventDto = new GAEventDto
                        {
                            EventCategory = "[MSPPAlreadyExists.DialogueWindow.CancelСrossIcon.Button]",
                            EventAction = "[Click]",
                            EventLabel = string.Empty
                        };

                        App.Get<CollectorApi>().Send(EventName.MSPPConvertationWindowCancelСrossIcon, gaEventDto.ToJson());
                    }

                    if (App.Get<CommandLineArgs>().HasStoreSwitch())
                    {
                        new RemoveStoreStep().Execute();
                    }

                    if (App.Get<CommandLineArgs>().GetLaunchType() == AppLaunchType.BackgroundUpdate)
                    {
                        App.Get<NavigationManager>().Shutdown(ExitCode.Canceled);
                    }
                    else
                    {
                        // Queued steps are cancelled before the temporary destination folder is
                        // removed.
                        StepsQueue.Cancel();

                        TempDestinationDirectory tempDestinationDirectory = new TempDestinationDirectory();

                        RemoveTempFilesStep removeTempFilesStep = new RemoveTempFilesStep(tempDestinationDirectory.Path);
                        // A removal error is only logged; shutdown with Canceled comes from the
                        // Finish handler below.
                        removeTempFilesStep.OnError += (s, a) => Base.Logging.Logger.Log("RemoveTempFilesStep error");

                        removeTempFilesStep.Finish += (s, a) =>
                        {
                            _state.NavigationManager.Shutdown(ExitCode.Canceled);
                        };

                        removeTempFilesStep.Execute();
                    }
                    break;
                default:
                    _state.NavigationManager.Show(Step.AbortInstall);
                    break;
            }
        }
    }
}
