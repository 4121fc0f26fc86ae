/*
 * Burn bootstrapper entry point for install, update and uninstall. Run registers the engine, reads
 * the launch type and keeps a single instance through a mutex. It then logs process details,
 * reports admin status and requests elevation when needed. Next it migrates registry data,
 * initialises the payload and navigation, and invokes the launch strategy. Finally it starts Burn
 * detection and pumps the WPF dispatcher until navigation stops it, then quits Burn with the
 * navigation shutdown code. Any exception is logged, tracked and shown as a message box with an
 * error code, and the process exits with 1.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SetupWPF.Analytics;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Base.LoC;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Install.Initialization;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Strategy;
using SetupWPF.Navigation;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace SetupWPF.Engine
{
    /// <summary>
    /// Единая точка входа для запуска процесса установки, обновления, деинсталляции.
    /// Наследование BootstrapperApplication дает возможность взаимодействовать с Burn движком,
    /// Burn должен обязательно обрабатывать entry point.
    /// В нашем случае через него будет запускаться процесс независимо от того что мы хотим запустить: W$, Update или Uninstall 
    /// </summary>
    public class BootstrapperEngine : BootstrapperApplication
    {
        protected override void Run()
        {
            try
            {
                Logger.Log("BootstrapperEngine.Run");
                // Registered first so later steps can reach this engine through BootstrapperEng.
                App.Get<BootstrapperEng>().Init(this);
                var args = App.Get<CommandLineArgs>();

                var launchType = args.GetLaunchType();
                Logger.Log($"Launch mode of app: {launchType}");

                // When another instance holds the mutex, this process exits, except for a quiet
                // uninstall, which carries on.
                if (!MutexHelper.WaitOne())
                {
                    if (launchType != AppLaunchType.UninstallQuiet)
                    {
                        Environment.Exit(0);
                    }                    
                }

                var principal = App.Get<WindowsPrincipalManager>();
                LogInfo(principal);
                var isAdminRole = principal.IsRunAsAdmin();
                SendAdminPermissionsResultEvent(isAdminRole);

                if (!isAdminRole)
                {
                    // The callback sends its message with the launch type to the collector.
                    principal.RunAsAdministrator(launchType,
                            message =>
                            {
                                App.Get<CollectorApi>().Send(EventName.WithoutAdminPermission,
                                    $"launchType:{launchType}, {message}");
                            });                    
                }

                if (args.WaitForDebugger())
                {
                    // Polls every 500 ms with no timeout, so the process waits indefinitely until
                    // a debugger attaches.
                    while (!Debugger.IsAttached)
                    {
                        Thread.Sleep(500);
                    }                        
                }

                // Background updates skip the registry migration; every other launch type runs it
                // before payload initialisation.
                if (launchType != AppLaunchType.BackgroundUpdate)
                {
                    new MigrateToUsersDefaultRegistryStep().Execute();
                }

                new InitializePayloadStep().Execute();

                // Bound to this thread's dispatcher, which Dispatcher.Run below pumps.
                App.Get<NavigationManager>().Init(Dispatcher.CurrentDispatcher);
                new LaunchStrategyBuilder()
                    .CreateBy(launchType)
                    .Invoke();

                var windowsRegistry = App.Get<WindowsRegistry>();

                // The store flag is written only once, on the first launch with the store switch.
                if (args.HasStoreSwitch() && !windowsRegistry.HasStoreFlag())
                {                    
                    windowsRegistry.MarkAsStore();                                        
                }

                // Detect starts Burn's detection; its results arrive as engine events handled
                // while Dispatcher.Run loops.
                Engine.Detect();
                Dispatcher.Run();                

                // Reached only after the dispatcher loop ends.
                Engine.Quit(App.Get<NavigationManager>().ShutdownCode);
            }
            catch (Exception x)
            {
                Logger.LogError($"[Run Main] {x}");
                // The code returned by the tracker is what the user sees in the fatal dialog.
                var errorCode = App.Get<ErrorTracker>().Track(x.AsError().Fatal());

                ShowFatalError(errorCode);
                Environment.Exit(1);
            }
        }

        // Kept out of Run: a runtime without WPF (Mono, in the tests) cannot compile a method that names MessageBox.
        private static void ShowFatalError(string errorCode)
        {
            MessageBox.Show($"Code: {errorCode}", "Fatal error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private static void LogInfo(WindowsPrincipalManager principal)
        {
            // Old log files are removed before this session writes its first line.
            Logger.DeleteOld();
            Logger.Log("");
            Logger.Log("START ---------------------------");
            Logger.Log($"Current process id: {Process.GetCurrentProcess().Id}, file name: {Process.GetCurrentProcess().MainModule.FileName}");
            Logger.Log("Current process started from: "
                       + Path.Combine(Environment.CurrentDirectory, Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName)));
            Logger.Log("Command line args: " + Environment.CommandLine);
            Logger.Log(principal.GetWindowsBuiltInRoleInfo());
            Logger.Log("");
        }

        private static void SendAdminPermissionsResultEvent(bool isAdminRole)
        {
            var eventName = isAdminRole ? EventName.AdminPermissionsSucceed : EventName.AdminPermissionsRequest;
            // Runs on the thread pool so Run does not wait for the network call.
            Task.Run(() => App.Get<CollectorApi>().Send(eventName, null));
        }
    }
}
