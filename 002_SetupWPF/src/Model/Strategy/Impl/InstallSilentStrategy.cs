/*
 * Runs an installation with no pages shown. It first fetches bundle info, trying up to three
 * times, then checks the validators, sends start analytics and logs, and runs a fixed queue of
 * install steps built from the process DTO. Progress from the localizer, download and unzip steps
 * goes to the shared ProgressListener. Validator, bundle and queue errors end in OnError, which
 * logs, sends progress -1 to the UWP socket and exits with code 1. An Interrupt message from the
 * UWP socket cancels the queue and rolls the install back, and PlayNow launches the installed
 * executable once the queue finishes.
 */
using System;
using System.Collections.Generic;
using SetupWPF.Analytics;
using SetupWPF.Analytics.Mappers;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Base.UwpSocket;
using SetupWPF.Base.UwpSocket.dto;
using SetupWPF.Engine;
using SetupWPF.Model.Builders;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Install.Update;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Model.Validation;
using SetupWPF.Navigation;
using SetupWPF.Security;
using Exception = System.Exception;
using Path = System.IO.Path;

namespace SetupWPF.Model.Strategy.Impl
{
    public class InstallSilentStrategy : IAppLaunchStrategy
    {
        public readonly IProcessDtoBuilder ProcessDtoBuilder;

        public readonly IList<ILaunchValidator> Validators;

        /// <summary>
        /// Set from the DTO destination in Run and read later by PlayNow, so PlayNow depends on Run
        /// having run first.
        /// </summary>
        private string _workingDirectory;

        public InstallSilentStrategy(IProcessDtoBuilder builder, IList<ILaunchValidator> validators)
        {
            ProcessDtoBuilder = builder;
            Validators = validators;

            // Every non-null validator reports its failure through OnError(string), which exits
            // the process; null entries get no handler.
            foreach (var launchValidator in validators)
                launchValidator?.OnError(OnError);
        }

        public void Invoke()
        {
            // An exception that propagates out of LoadBundleVersion is turned into the fatal
            // OnError path, which exits with code 1.
            try
            {
                LoadBundleVersion();
            }
            catch (Exception e)
            {
                OnError(e.Message);
            }
        }

        /// <summary>
        /// Each failure of the bundle info step calls this again with one fewer retry. With the
        /// default 3 the step runs at most three times (3, 2, 1), and the call with 0 throws
        /// instead of running it. A successful fetch continues into Run.
        /// </summary>
        private void LoadBundleVersion(int retries = 3)
        {
            if (retries == 0) throw new Exception("GetBundleVersion error");

            var step = new GetBundleInfoStep(AppLaunchType.InstallSilent);
            step.Finish += (s, a) => { Run(); };
            step.OnError += (s, a) => { LoadBundleVersion(retries - 1); };
            step.Execute();
        }

        public void OnUwpMessageReceived(UwpMessage message)
        {
            if (message.TypeId != UwpOperationType.Interrupt)
                return;

            Logger.Log("On interrupt by uwp. Start stopping installation...");

            // Stops the install queue first; the rollback steps below then run in order: temp
            // files, install settings, shortcut, then the uninstall step.
            StepsQueue.Cancel();
            var tempDestinationDirectory = new TempDestinationDirectory();
            var removeTempFilesStep = new RemoveTempFilesStep(tempDestinationDirectory.Path);
            removeTempFilesStep.OnError += (s, a) => { Logger.Log("Error occurred during removing temp files"); };
            removeTempFilesStep.Finish += (s, a) => { Logger.Log("Deletion of temporary files completed"); };
            removeTempFilesStep.Execute();

            new RemoveInstallSettingsStep().Execute();
            new RemoveShortcutStep().Execute();
            var unInstallStep = new UnInstallBraredexPlayStep(null);
            // The process exits with code 1 only from this step's Finish handler.
            unInstallStep.Finish += (s, a) => { Exit(1); };
            unInstallStep.Execute();
        }

        protected void Run()
        {
            var bundle = App.Get<AppVersionManager>().RelevantBundle;
            var dto = ProcessDtoBuilder.Build();
            var creator = new ProcessStepCreator(dto);

            // Subscribes before validation and before the queue starts, so an Interrupt can roll
            // back while any install step is running.
            App.Get<UwpSocketClient>().MessageReceived += OnUwpMessageReceived;
            _workingDirectory = dto.Destination.Path;
            // The validators were given OnError as their error handler in the constructor;
            // returning here only skips the install queue.
            if (!IsValid())
                return;

            LogInfo(bundle);

            var uwpSocketClientInitStep = creator.Get(ProcessStep.UwpSocketClientInitStep);
            var initializeLocalizer = creator.Get(ProcessStep.InitializeLocalizer);
            var closeApplicationStep = creator.Get(ProcessStep.CloseApplication);
            var tryRemoveService = creator.Get(ProcessStep.TryRemoveService);
            var backupUserDataToTemp = creator.Get(ProcessStep.BackupUserDataStorageToTemp);
            var saveInstallSettings = creator.Get(ProcessStep.SaveInstallSettingsRegistry);
            var registrationInOs = creator.Get(ProcessStep.RegistrationInOs);
            var cleanRegistry = creator.Get(ProcessStep.CleanRegistry);
            var setPermissions = creator.Get(ProcessStep.SetPermissions);
            var installServiceStep = creator.Get(ProcessStep.InstallService);
            var restoreBackupContent = creator.Get(ProcessStep.RestoreBackupContent);
            var addShortcutStep = creator.Get(ProcessStep.AddShortcut);
            var restoreUserDataFromTemp = creator.Get(ProcessStep.RestoreUserDataStorageFromTemp);
            var updateUriScheme = creator.Get(ProcessStep.UpdateUriScheme);
            var addToAutorun = creator.Get(ProcessStep.AddToAutorun);
            var removeTempFiles = creator.Get(ProcessStep.RemoveTempFiles);
            var renameToVersionDirectory = creator.Get(ProcessStep.RenameToVersionDirectory);
            var removeOldVersion = creator.Get(ProcessStep.RemoveOldVersion);
            // The link is read again from AppVersionManager.RelevantBundle, the same source as the
            // bundle variable above.
            var bundleLink = App.Get<AppVersionManager>().RelevantBundle.BundleLink;
            var downloadFiles = creator.Get(ProcessStep.DownloadFiles, bundleLink);
            var unzipFiles = creator.Get(ProcessStep.UnzipFiles);
            var warmUpGameStep = creator.Get(ProcessStep.WarmUpGame);
            var registerUninstaller = creator.Get(ProcessStep.SetUninstaller);
            var updateFramework = creator.Get(ProcessStep.UpdateFramework);
            var removeUserPermissionFromServiceStep = creator.Get(ProcessStep.RemoveUserPermissionFromServiceStep);
            
            // Forwards localizer, download and unzip progress to three separate ProgressListener
            // setters, so the stages are reported independently.
            var progressListener = App.Get<ProgressListener>();
            initializeLocalizer.OnProgress += progressListener.SetProgress;
            downloadFiles.OnProgress += progressListener.SetDownloadProgress;
            unzipFiles.OnProgress += progressListener.SetUnzipProgress;

            var net6Step = creator.Get(ProcessStep.InstallNet6);
            
            // The order matters: the running app is closed and the service removed before
            // downloading, user data is backed up before the old version is removed, files are
            // unzipped and renamed before the service is installed, and user data is restored
            // afterwards. The shortcut step is added only when the DTO does not ask to skip it.
            // Step errors go to OnError, and PlayNow is given to Finally.
            var stepsQueue = new StepsQueue()
                .Then(uwpSocketClientInitStep)
                .Then(initializeLocalizer)
                .Then(closeApplicationStep)
                .Then(tryRemoveService)
                .Then(downloadFiles)
                .Then(backupUserDataToTemp)
                .Then(saveInstallSettings)
                .Then(removeOldVersion)
                .Then(registerUninstaller)
                .Then(cleanRegistry)
                .Then(registrationInOs)
                .Then(setPermissions)
                .Then(unzipFiles)
                .Then(renameToVersionDirectory)
                .Then(net6Step)
                .Then(installServiceStep)
                .Then(restoreBackupContent)
                .Then(warmUpGameStep)
                .ThenIf(addShortcutStep, !dto.SkipShortcutCreation)
                .Then(restoreUserDataFromTemp)
                .Then(updateUriScheme)
                .Then(addToAutorun)
                .Then(removeTempFiles)
                .Then(removeUserPermissionFromServiceStep)
                .Then<ClearIconsCacheStep>()
                .Then(updateFramework)
                .OnError(OnError)
                .Finally(PlayNow);

            // Not awaited, so Run returns while the queue keeps executing.
            stepsQueue.ExecuteAsync();
        }

        private static void Exit(int code)
        {
            // Releases the mutex held through MutexHelper before Environment.Exit ends the
            // process.
            MutexHelper.Release();
            Environment.Exit(code);
        }

        private static void SendErrorToUwpSocket(string message)
        {
            // Errors reach the UWP client as a progress message with Progress -1 and the error
            // text; nothing is sent when App.Get returns no client.
            App.Get<UwpSocketClient>()?.Send(UwpOperationType.SendProgress, new UwpProgressDto {Progress = -1, Text = message});
        }

        private bool IsValid()
        {
            // Stops at the first validator that fails; an empty list counts as valid.
            foreach (var validator in Validators)
            {
                if (!validator.Validate())
                    return false;
            }

            return true;
        }

        private void LogInfo(AppVersionInfoDto bundle)
        {
            CollectorApi.EventParameters analyticsEvent = new CollectorApi.EventParameters
            {
                EventName = EventName.StartInstall,
                Category = "[Window.UserAccountControl][Button.AllowApp]",
                Action = "[Click]",
                Label = "[PPInstallStarted]",
                AnalyticalCustomData = Payload.Data?.AnalyticalCustomData,
            };
            App.Get<CollectorApi>().Send(analyticsEvent);

            // A second event marks the silent mode. The installer log of type InstallStart carries
            // marketing data only when the payload has a traffic source.
            App.Get<CollectorApi>().Send(EventName.StartInstallSilent);
            var installerLog = InstallerLogDto.CreateDefault()
                .With(x => x.Type = LogType.InstallStart)
                .With(x => x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto());
            App.Get<InstallerLogsApi>().Send(installerLog);

            Logger.Log($"{GetType()} run");
            Logger.Log(
                $"Start: {GetType()} : BundleLink:{bundle.BundleLink}, updateType:{bundle.Type}, version:{bundle}");
        }

        private void OnError(string message)
        {
            Logger.Log(message);
            SendErrorToUwpSocket(message);
            Exit(1);
        }

        /// <summary>
        /// Handler with the unhandled-exception signature: it tracks the exception as fatal,
        /// forwards its message to the UWP client and exits with code 1.
        /// </summary>
        private void OnError(object sender, UnhandledExceptionEventArgs args)
        {
            var error = (args.ExceptionObject as Exception);
            App.Get<ErrorTracker>().Track(error.AsError().Fatal());
            SendErrorToUwpSocket(error.Message);
            Exit(1);
        }

        private void PlayNow()
        {
            var workingDirectory = _workingDirectory;
            // The executable path joins the destination captured in Run with the file name from
            // resources.
            var path = Path.Combine(workingDirectory, Properties.Resources.ExecutableFileNameWithExtension);
            try
            {
                var setupFilePath = WindowsPrincipalManager.GetSetupPath();
                
                var launchPointArg = " -launch-point=\"[Window.UserAccountControl][Button.AllowApp]\"";
                var commandLineArgs = App.Get<CommandLineArgs>();

                // Each later prefix goes in front. For example, with campaign id C and debugger
                // argument D the arguments become " D C -setup-file=\"…\" -launch-point=\"…\"".
                var args = $" -setup-file=\"{setupFilePath}\"{launchPointArg}";

                if (commandLineArgs.TryGetMicrosoftCampaignId(out var msCampaignId))
                    args = $" {msCampaignId}{args}";

                if (commandLineArgs.RunBraredexPlayWithDebugger(out var debugger))
                    args = $" {debugger}{args}";

                Logger.Log($"Run: {path}, with args: {args}");

                // Tries to start as the desktop user first. If that returns false, it starts the
                // executable from the working directory with the installer's own privileges.
                if (!ProcessStarter.RunAsDesktopUser(path, args))
                {
                    ProcessStarter.RunWithCurrentPrivileges(workingDirectory, Properties.Resources.ExecutableFileNameWithExtension, args);                    
                }

                // Shuts down with code 0 after the launch, whichever start method was used.
                App.Get<NavigationManager>().Shutdown(0);
            }
            catch (Exception e)
            {
                // Any launch failure is tracked as fatal with both paths attached, and the app
                // shuts down with code 1.
                string message = $"Braredex Play path: {path}. WorkingDirectory: {workingDirectory}.";
                App.Get<ErrorTracker>().Track(new Exception(message, e).AsError().Fatal());
                App.Get<NavigationManager>().Shutdown(1);
            }
        }
    }
}
