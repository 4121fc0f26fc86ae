/*
 * Drives the install page: on construction it loads up to seven slideshow images, shows 5%, and
 * starts an asynchronous queue of install steps. The set of steps depends on the upgrade and
 * migration flags of the page context's process DTO. Progress events from the download, unzip and
 * warm-up steps are mapped into consecutive bands (5–30, 30–80, 80–99) of one percentage that
 * feeds ProgressValue and ProgressText. Errors from the queue or from the old-version removal step
 * re-enable closing, stop the queue and open the abort page, while an unzip error leads either to
 * file removal or to the antivirus page. As the queue's final callback, PlayNow starts the installed executable
 * from the destination folder, sends an install-finished log and shuts the app down with exit code
 * 0, or with 1 after logging diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SetupWPF.Analytics;
using SetupWPF.Analytics.Mappers;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Dtos;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Games;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Model.events;
using SetupWPF.Navigation;
using SetupWPF.Properties;
using SetupWPF.Security;

namespace SetupWPF.ViewModel;

public class InprogressStepViewModel : BindableBase
{
    /// <summary>
    /// Read once from GameThemeManager.Current by the parameterless constructor; supplies the
    /// slideshow hrefs and the localized progress label.
    /// </summary>
    protected readonly InstallerTheme Theme;

    protected PageContext Context;

    /// <summary>
    /// Destination path captured at the start of RunSteps; PlayNow launches from it and
    /// ShowAntivirusPage passes it to RemoveFilesStep.
    /// </summary>
    private string _workingDirectory;

    /// <summary>
    /// Upper end of the download band: SetDownloadProgress maps 100 to 100 / 3.3 = 30.3, truncated
    /// to 30, and SetUnzipProgress starts its band here.
    /// </summary>
    public const double DownloadFinishProgress = 30;

    /// <summary>
    /// Floor applied by every band, and the value shown before any step reports progress.
    /// </summary>
    public const double MinProgressValue = 5;

    /// <summary>
    /// Equals where the warm-up band ends: 80 + 100 / 5.2105… = 99.19, truncated to 99.
    /// </summary>
    public const double ProgressMaxValue = 99;

    /// <summary>
    /// Upper end of the unzip band (30 + 100 / 1.98 = 80.5, truncated to 80) and the base of the
    /// warm-up band.
    /// </summary>
    public const double UnzipFinishProgress = 80;

    private List<string> _images;

    private string _progressText;

    private int _progressValue;

    public List<string> Images
    {
        get
        {
            return _images;
        }
        set
        {
            SetProperty(ref _images, value, "Images");
        }
    }

    public string ProgressText
    {
        get
        {
            return _progressText;
        }
        set
        {
            SetProperty(ref _progressText, value, "ProgressText");
        }
    }

    public int ProgressValue
    {
        get
        {
            return _progressValue;
        }
        set
        {
            SetProperty(ref _progressValue, value, "ProgressValue");
        }
    }

    /// <summary>
    /// Only sets the theme; Context stays null and no steps run, so RunSteps needs the other
    /// constructor.
    /// </summary>
    public InprogressStepViewModel()
    {
        Theme = GameThemeManager.Current;
    }

    /// <summary>
    /// Order matters: this() must set Theme before GetSlideshowImages and ProgressText read it, and
    /// Context must be set before RunSteps reads the process DTO.
    /// </summary>
    public InprogressStepViewModel(PageContext context)
        : this()
    {
        Context = context;
        Images = GetSlideshowImages();
        ProgressValue = (int)MinProgressValue;
        ProgressText = $"{Theme.Strings.ProgressStatusLast}: {ProgressValue}%";
        RunSteps();
    }

    public void RunSteps()
    {
        InstallationProcessDto dto = Context.ProcessDto;
        ProcessStepCreator stepCreator = new ProcessStepCreator(Context.ProcessDto);

        _workingDirectory = dto.Destination.Path;

        try
        {
            // True when IsSameVersionInstalled(false) reports no same version; together with
            // upgrade mode it decides whether registry cleaning and OS registration run near the
            // end of the queue.
            bool hasOldBraredexPlay = !App.Get<AppVersionManager>().IsSameVersionInstalled(false);

            IProcessStep closeStep = stepCreator.Get(ProcessStep.CloseApplication);
            IProcessStep shutDownProcessesStep = stepCreator.Get(ProcessStep.CloseApplication);
            IProcessStep tryRemoveServiceStep = stepCreator.Get(ProcessStep.TryRemoveService);
            IProcessStep backupUserStorage = stepCreator.Get(ProcessStep.BackupUserDataStorageToTemp);
            IProcessStep saveRegistry = stepCreator.Get(ProcessStep.SaveInstallSettingsRegistry);
            IProcessStep regiterStep = stepCreator.Get(ProcessStep.RegistrationInOs);
            IProcessStep cleanStep = stepCreator.Get(ProcessStep.CleanRegistry);
            IProcessStep setPermissionsStep = stepCreator.Get(ProcessStep.SetPermissions);
            IProcessStep installServiceStep = stepCreator.Get(ProcessStep.InstallService);
            IProcessStep restoreBackupContentStep = stepCreator.Get(ProcessStep.RestoreBackupContent);
            IProcessStep addShortcut = stepCreator.Get(ProcessStep.AddShortcut);
            IProcessStep restoreStorageStep = stepCreator.Get(ProcessStep.RestoreUserDataStorageFromTemp);
            IProcessStep updateUriSchemeStep = stepCreator.Get(ProcessStep.UpdateUriScheme);
            IProcessStep addToAutorun = stepCreator.Get(ProcessStep.AddToAutorun);
            IProcessStep removeTempFiles = stepCreator.Get(ProcessStep.RemoveTempFiles);
            IProcessStep renameToVersionDirectory = stepCreator.Get(ProcessStep.RenameToVersionDirectory);
            IProcessStep removeDeprecatedVersions = stepCreator.Get(ProcessStep.RemoveDeprecatedVersions);
            IProcessStep removeOldVersionStep = stepCreator.Get(ProcessStep.RemoveOldVersion);
            
            // Besides the queue-wide OnError handler below, a failure reported by this step alone
            // also opens the abort page.
            removeOldVersionStep.OnError += OnError;
            var bundleLink = App.Get<AppVersionManager>().RelevantBundle.BundleLink;
            IProcessStep downloadFiles = stepCreator.Get(ProcessStep.DownloadFiles, bundleLink);
            // Each step reports raw progress; these handlers rescale it into the page's single
            // percentage.
            downloadFiles.OnProgress += (progress) => SetDownloadProgress((int)progress);
            IProcessStep unzipFiles = stepCreator.Get(ProcessStep.UnzipFiles);
            // An unzip failure is routed to ShowAntivirusPage.
            unzipFiles.OnError += (_, _) => ShowAntivirusPage();
            unzipFiles.OnProgress += (progress) => SetUnzipProgress((int)progress);
            IProcessStep warmUp = stepCreator.Get(ProcessStep.WarmUpGame);
            warmUp.OnProgress += (progress) => SetWarmUpProgress((int)progress);
            IProcessStep setUninstall = stepCreator.Get(ProcessStep.SetUninstaller);

            IProcessStep removeUserPermissionFromServiceStep = stepCreator.Get(ProcessStep.RemoveUserPermissionFromServiceStep);
            
            IProcessStep setMigratedBraredexPlayRegistryFlag = stepCreator.Get(ProcessStep.SetMigratedBraredexPlayRegistryFlag);
            
            IProcessStep backupContentStep = stepCreator.Get(ProcessStep.BackupContent);
            IProcessStep updateShortcuts = stepCreator.Get(ProcessStep.UpdateShortcuts);
            IProcessStep installNetCore = stepCreator.Get(ProcessStep.InstallNet6);

            // Closing is blocked only in upgrade mode with UI; OnError, ShowAntivirusPage and PlayNow
            // re-enable it.
            if (dto.IsUpgradeModeWithUI)
            {
                CloseEnableEvent.Disable();
            }

            // Steps run in the order chained here, and ThenIf steps are skipped when their flag is
            // false. cleanStep and regiterStep appear twice under disjoint conditions (not upgrade
            // mode, or upgrade mode with hasOldBraredexPlay), so each runs at most once. User data
            // is backed up before old-version removal and restored after unpack and warm-up.
            // Downloading happens only in upgrade mode with UI.
            new StepsQueue()
                .Then(closeStep)
                .ThenIf(tryRemoveServiceStep, shouldExecute:dto.IsUpgradeModeWithUI)
                .ThenIf(downloadFiles, shouldExecute:dto.IsUpgradeModeWithUI)
                .Then(backupUserStorage)
                .Then(saveRegistry)

                .ThenIf(backupContentStep, shouldExecute:dto.IsUpgradeModeWithUI && !dto.IsMigratedBraredexPlay)
                .Then(shutDownProcessesStep)
                .ThenIf(removeOldVersionStep, shouldExecute:!dto.IsUpgradeModeWithUI || !dto.IsMigratedBraredexPlay)
                .ThenIf(cleanStep, shouldExecute:!dto.IsUpgradeModeWithUI)
                .ThenIf(regiterStep, shouldExecute:!dto.IsUpgradeModeWithUI)
                .Then(setPermissionsStep)

                .Then(unzipFiles)
                .Then(renameToVersionDirectory)

                .Then(installNetCore)
                .Then(setUninstall)
                .Then(installServiceStep)
                .Then(restoreBackupContentStep)
                .Then(warmUp)
                .Then(restoreStorageStep)

                .ThenIf(updateShortcuts, shouldExecute:dto.IsUpgradeModeWithUI && !dto.IsMigratedBraredexPlay)
                .ThenIf(addShortcut, shouldExecute:ShouldCreateShortcut(dto))

                .Then(updateUriSchemeStep)
                .Then(addToAutorun)
                .Then(removeTempFiles)
                .Then(removeDeprecatedVersions)

                .ThenIf(cleanStep, shouldExecute:dto.IsUpgradeModeWithUI && hasOldBraredexPlay)
                .ThenIf(regiterStep, shouldExecute:dto.IsUpgradeModeWithUI && hasOldBraredexPlay)

                .Then(removeUserPermissionFromServiceStep)
                .Then<ClearIconsCacheStep>()
                .Then(setMigratedBraredexPlayRegistryFlag)

                .OnError(OnError)
                .Finally(PlayNow)
                .ExecuteAsync();
        }
        catch (Exception exception)
        {
            // Exceptions thrown while creating the steps or setting up the queue are only logged
            // here; the page does not navigate away.
            Base.Logging.Logger.Log(exception.Message);
            Base.Logging.Logger.Log(exception.StackTrace!);
        }
    }

    /// <summary>
    /// Returns false when the DTO asks to skip shortcuts; otherwise returns true only outside
    /// upgrade mode with UI, where the queue may run UpdateShortcuts instead.
    /// </summary>
    private static bool ShouldCreateShortcut(InstallationProcessDto dto)
    {
        if(dto.SkipShortcutCreation)
        {
            return false;
        }

        return !dto.IsUpgradeModeWithUI;
    }

    private string GetInstallerName()
    {
        return WindowsPrincipalManager.GetSetupPath();
    }

    /// <summary>
    /// Collects SliderImage1 to SliderImage7 in order, skipping any slot or Href that is null, so
    /// the list holds 0 to 7 entries, each passed through NormilizeUriProtocol.
    /// </summary>
    private List<string> GetSlideshowImages()
    {
        Images images = Theme.Images;
        List<string> list = new List<string>();

        if(images.SliderImage1 != null && images.SliderImage1.Href != null)
        {
            list.Add(images.SliderImage1.Href.NormilizeUriProtocol());
        }

        if(images.SliderImage2 != null && images.SliderImage2.Href != null)
        {
            list.Add(images.SliderImage2.Href.NormilizeUriProtocol());
        }

        if(images.SliderImage3 != null && images.SliderImage3.Href != null)
        {
            list.Add(images.SliderImage3.Href.NormilizeUriProtocol());
        }

        if(images.SliderImage4 != null && images.SliderImage4.Href != null)
        {
            list.Add(images.SliderImage4.Href.NormilizeUriProtocol());
        }

        if(images.SliderImage5 != null && images.SliderImage5.Href != null)
        {
            list.Add(images.SliderImage5.Href.NormilizeUriProtocol());
        }

        if(images.SliderImage6 != null && images.SliderImage6.Href != null)
        {
            list.Add(images.SliderImage6.Href.NormilizeUriProtocol());
        }

        if(images.SliderImage7 != null && images.SliderImage7.Href != null)
        {
            list.Add(images.SliderImage7.Href.NormilizeUriProtocol());
        }

        return list;
    }

    /// <summary>
    /// Shared by the queue and the old-version removal step; it re-enables closing and stops the
    /// queue before showing the abort page with the same context.
    /// </summary>
    private void OnError(object sender, EventArgs args)
    {
        CloseEnableEvent.Enable();
        StepsQueue.Cancel();
        App.Get<NavigationManager>().Show(Step.InstallIsAborted,Context);
    }

    private void PlayNow()
    {
        CloseEnableEvent.Enable();
        string destinationFolder = _workingDirectory;
        // The executable path is the working directory plus the file name from resources.
        string path = Path.Combine(destinationFolder, Resources.ExecutableFileNameWithExtension);

        try
        {
            string installerName = GetInstallerName();
            var launchPoint = " -launch-point=\"[Page.InstallConfirmation][Button.Continue]\"";
            // Arguments start with a space, e.g. installer name X gives ' -setup-file="X"
            // -launch-point="[Page.InstallConfirmation][Button.Continue]"'.
            string arguments = $" -setup-file=\"{installerName}\"{launchPoint}";

            // When the command line requests a debugger, its CLR string is prepended, keeping the
            // leading space.
            if (App.Get<CommandLineArgs>().RunBraredexPlayWithDebugger(out string clrString))
            {
                arguments = " " + clrString + arguments;
            }

            Logger.Log($"Path to braredex play PlayNow: {path}");
            Logger.Log(installerName);

            // First tries to start the executable as the desktop user; on a false result it falls
            // back to the current process's privileges.
            if(!ProcessStarter.RunAsDesktopUser(path, arguments))
            {
                Logger.LogWarn("Run as desktopUser failed. Path:" + path);
                ProcessStarter.RunWithCurrentPrivileges(destinationFolder, Resources.ExecutableFileNameWithExtension, arguments);
                Logger.Log("Run as (User under admin privileges) successed. Path:" + path);
            }

            LogInstallationFinished();
            // Exit code 0 marks a successful launch; the catch path exits with 1.
            App.Get<NavigationManager>().Shutdown(0);
        }
        catch(Exception e)
        {
            // Diagnostics are wrapped separately so a failure while listing files cannot stop the
            // error tracking and shutdown below.
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(Context.ProcessDto.Destination.Path);

                // Lists every file and folder under the destination except paths containing
                // dotnet, StandAloneApps or locales; the dotnet tree is reported only as a count
                // below.
                List<string> files = directoryInfo
                    .GetFileSystemInfos("*", SearchOption.AllDirectories)
                    .Where(x => !x.FullName.Contains("dotnet") &&  !x.FullName.Contains("StandAloneApps") && !x.FullName.Contains("locales"))
                    .Select(x => x.FullName)
                    .ToList();

                Logger.Log("Files before launch: " + files.ToJson());
                string dotnetDirectory = Path.Combine(directoryInfo.FullName, "dotnet");
                
                if(Directory.Exists(dotnetDirectory))
                {
                    var dotnetFilesCount = new DirectoryInfo(dotnetDirectory)
                        .GetFileSystemInfos("*", SearchOption.AllDirectories)
                        .Length;
                    
                    Logger.Log("dotnetFilesCount: " + dotnetFilesCount);
                }
            }
            catch(Exception exception)
            {
                Logger.LogError($"[PlayNow] {exception}");
            }

            Logger.LogError($"[PlayNow] {e}");

            string message = $@"PathToBraredexPlay: {path}{Environment.NewLine}
                         InstallFolderBase: {Context.ProcessDto.Destination.Path}{Environment.NewLine}
                         InstallFolder: {Context.ProcessDto.Destination.Path}";
            
            // Wraps the original exception with the launch and install paths and reports it as
            // fatal.
            App.Get<ErrorTracker>().Track(new Exception(message, e).AsError().Fatal());

            // The finish log is sent on failure too, before exiting with code 1.
            LogInstallationFinished();
            App.Get<NavigationManager>().Shutdown(1);
        }
    }

    private static void LogInstallationFinished()
    {
        // Marketing is null when Payload.Data or its TrafficSource is null.
        InstallerLogDto dto = InstallerLogDto
            .CreateDefault()
            .With(x => x.Type = LogType.InstallFinish)
            .With(x => x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto());

        App.Get<InstallerLogsApi>().Send(dto);
    }

    /// <summary>
    /// Maps download 0–100 onto 5–30: 50 gives 15.15, truncated to 15, and anything up to 16.5 is
    /// raised to the floor of 5.
    /// </summary>
    private void SetDownloadProgress(int progress)
    {
        double value = progress / 3.3;

        if(value <= MinProgressValue)
        {
            value = MinProgressValue;
        }

        SetProgress((int)value);
    }

    /// <summary>
    /// Updates label and value together so the text and the bar show the same number.
    /// </summary>
    private void SetProgress(int progress)
    {
        ProgressText = $"{Theme.Strings.ProgressStatusLast}: {progress}%";
        ProgressValue = progress;
    }
    
    /// <summary>
    /// Maps unzip 0–100 onto 30–80: 50 gives 30 + 25.25 = 55.25, truncated to 55; the floor applies
    /// only for progress below −49.5.
    /// </summary>
    private void SetUnzipProgress(int progress)
    {
        double value = DownloadFinishProgress + progress / 1.98;

        if(value <= MinProgressValue)
        {
            value = MinProgressValue;
        }

        SetProgress((int)value);
    }

    /// <summary>
    /// Maps warm-up 0–100 onto 80–99: 50 gives 80 + 9.6 = 89.6, truncated to 89.
    /// </summary>
    private void SetWarmUpProgress(int progress)
    {
        double value = UnzipFinishProgress + progress / 5.2105263157894735;

        if(value <= MinProgressValue)
        {
            value = MinProgressValue;
        }

        SetProgress((int)value);
    }
    
    /// <summary>
    /// Called on an unzip error. If the queue is aborting, a RemoveFilesStep for the working
    /// directory runs synchronously and no page is shown; otherwise closing is re-enabled, the queue
    /// stopped and the antivirus questionnaire opens with the same context.
    /// </summary>
    private void ShowAntivirusPage()
    {
        if(StepsQueue.IsAbort)
        {
            new RemoveFilesStep(_workingDirectory).Execute();
            return;
        }

        CloseEnableEvent.Enable();
        StepsQueue.Cancel();
        App.Get<NavigationManager>().Show(Step.AntivirusQuestionary, Context);
    }
}
