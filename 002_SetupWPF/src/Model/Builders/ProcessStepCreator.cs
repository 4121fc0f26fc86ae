/*
 * Maps each ProcessStep value to a new step object and feeds it paths from the shared DTO.
 * DestinationPrev is used by steps that act on the existing install, Destination by steps that act
 * on the new one, and TempPath by staging work. DownloadFiles and UnzipFiles share the same bundle
 * file in the temp folder, so a download has to come before an unzip. The download link arrives
 * through the data argument, and values without a case yield null.
 */
using System;
using System.IO;
using SetupWPF.Base.Managers;
using SetupWPF.Engine;
using SetupWPF.Model.Dtos;
using SetupWPF.Model.Install.Initialization;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Install.Update;
using SetupWPF.Model.Steps;
using SetupWPF.Model.UnInstall.Steps;

namespace SetupWPF.Model.Builders
{
    public class ProcessStepCreator
    {
        /// <summary>
        /// Each Get reads the Path properties at call time, so a previous directory with no install
        /// passes null to its steps.
        /// </summary>
        public readonly InstallationProcessDto ProcessDto;

        public ProcessStepCreator(InstallationProcessDto dto)
        {
            ProcessDto = dto;
        }

        public IProcessStepAsync GetAsync(ProcessStep step, string data = null)
        {
            // A step that is not asynchronous makes this cast throw InvalidCastException, while a
            // null from Get passes through as null.
            return (IProcessStepAsync)Get(step, data);
        }

        /// <summary>
        /// Every call builds a new instance; data is used only by DownloadFiles.
        /// </summary>
        public IProcessStep Get(ProcessStep step, string data = null)
        {
            switch (step)
            {
                case ProcessStep.CloseApplication:
                    return new CloseApplicationStep(ProcessDto.DestinationPrev.Path, ProcessDto.IsMigratedBraredexPlay);

                case ProcessStep.TryRemoveService:
                    return new TryRemoveServiceStep(ProcessDto.DestinationPrev.Path, ProcessDto.IsMigratedBraredexPlay);

                case ProcessStep.DownloadFiles:
                    return GetDowloadFilesStep(data);

                case ProcessStep.BackupUserDataStorageToTemp:
                    // Copies user data from the previous install into temp;
                    // RestoreUserDataStorageFromTemp later copies it into the new Destination.
                    return new BackupUserDataStorageToTempStep(ProcessDto.DestinationPrev.Path, ProcessDto.TempPath.Path, ProcessDto.IsMigratedBraredexPlay);

                case ProcessStep.SaveInstallSettingsRegistry:
                    // Destination.Path is evaluated here, so the step keeps the value it had at
                    // creation.
                    return new SaveInstallSettingsRegistryStep(ProcessDto.Destination.Path);

                case ProcessStep.RemoveOldVersion:
                    return new RemoveOldVersionStep(ProcessDto.DestinationPrev.Path, ProcessDto.IsMigratedBraredexPlay);

                case ProcessStep.RegistrationInOs:
                    return new RegistrationInOsStep();

                case ProcessStep.CleanRegistry:
                    return new CleanRegistryStep();

                case ProcessStep.SetPermissions:
                    return new SetPermissionsStep(ProcessDto.Destination.Path);

                case ProcessStep.UnzipFiles:
                    return GetUnzipFilesStep();

                case ProcessStep.InstallService:
                    return new InstallAndRunServiceStep(ProcessDto.Destination.Path);

                case ProcessStep.RestoreBackupContent:
                    return new RestoreBackupContentStep(ProcessDto.Destination.Path);

                case ProcessStep.WarmUpGame:
                    return new WarmUpGameStep(ProcessDto.Destination.Path);

                case ProcessStep.AddShortcut:
                    return new AddShortcutStep(ProcessDto.Destination.Path);

                case ProcessStep.RestoreUserDataStorageFromTemp:
                    return new RestoreUserDataStorageFromTempStep(ProcessDto.Destination.Path, ProcessDto.TempPath.Path, ProcessDto.IsMigratedBraredexPlay);

                case ProcessStep.UpdateUriScheme:
                    return new UpdateUriShcemeStep(ProcessDto.Destination.Path);

                case ProcessStep.AddToAutorun:
                    return new AddToAutorunStep(ProcessDto.Destination.Path);

                case ProcessStep.RemoveTempFiles:
                    return new RemoveTempFilesStep(ProcessDto.TempPath.Path);

                case ProcessStep.RenameToVersionDirectory:
                    return new RenameToVersionDirectoryStep(ProcessDto.Destination.Path);

                case ProcessStep.InitializePayload:
                    return new InitializePayloadStep();

                case ProcessStep.InitializeLocalizer:
                    return new InitializeLocaliserStep();

                case ProcessStep.GetBundleInfo:
                    // Always built with the Install launch type, whatever mode is running.
                    return new GetBundleInfoStep(AppLaunchType.Install);

                case ProcessStep.InitializeGameThemeContent:
                    return new InitializeGameThemeContentStep();

                case ProcessStep.DuplicatePreviousVersion:
                    return new DuplicatePreviousVersionStep(ProcessDto.Destination.Path);

                case ProcessStep.RemoveDeprecatedVersions:
                    return new RemoveDeprecatedVersionsStep(ProcessDto.Destination.Path);

                case ProcessStep.RemoveShortcuts:
                    return new RemoveShortcutStep();

                case ProcessStep.UpdateShortcuts:
                    return new UpdateShortcutStep(ProcessDto.Destination.Path);

                case ProcessStep.BackupContent:
                    return new BackupContentStep(ProcessDto.DestinationPrev.Path, ProcessDto.IsMigratedBraredexPlay);

                case ProcessStep.RemoveFiles:
                    return new RemoveFilesStep(ProcessDto.Destination.Path);

                case ProcessStep.RemoveUriScheme:
                    return new RemoveUriShcemeStep();

                case ProcessStep.UnInstallBraredexPlay:
                    return new UnInstallBraredexPlayStep();

                case ProcessStep.RemoveUserSettings:
                    return new RemoveUserSettingsStep();

                case ProcessStep.RemoveInstallSettings:
                    return new RemoveInstallSettingsStep();

                case ProcessStep.RemoveFilesMarkedAsDeleted:
                    return new RemoveFilesMarkedAsDeleted(ProcessDto.Destination.Path);

                case ProcessStep.MigrateToLocalMachineRegistry:
                    // This value maps to MigrateToUsersDefaultRegistryStep, the same step Run
                    // executes directly.
                    return new MigrateToUsersDefaultRegistryStep();

                case ProcessStep.SetUninstaller:
                    return new SetUninstallerStep(ProcessDto.Destination.Path);

                case ProcessStep.RemoveStoreStep:
                    return new RemoveStoreStep();

                case ProcessStep.UwpSocketClientInitStep:
                    return new UwpSocketClientInitStep();

                case ProcessStep.RemoveUserPermissionFromServiceStep:
                    return new RemoveUserPermissionFromServiceStep(ProcessDto.Destination.Path);

                case ProcessStep.UpdateFramework:
                    return UpdateFrameworkStep();

                case ProcessStep.InstallNet6:
                    return InstallNet6Step();

                case ProcessStep.SetMigratedBraredexPlayRegistryFlag:
                    return SetMigratedBraredexPlayRegistryFlag();

                default:
                    // Callers of Get must handle null; GetAsync returns it unchanged.
                    return null;
            }
        }

        /// <summary>
        /// The archive path matches the download destination, for example
        /// "&lt;temp&gt;\&lt;ProductName&gt;\BraredexPlaySetup.bundle".
        /// </summary>
        protected IProcessStep GetUnzipFilesStep()
        {
            return new UnzipFilesStep(
                Path.Combine(ProcessDto.TempPath.Path, "BraredexPlaySetup.bundle"),
                ProcessDto.Destination.Path);
        }

        private IProcessStep GetDowloadFilesStep(string link)
        {
            // Only null is rejected here; an empty link is passed on to the step.
            if (link == null)
                throw new Exception("DownloadFilesStep waits link");            

            var destination = Path.Combine(ProcessDto.TempPath.Path, "BraredexPlaySetup.bundle");
            return new DownloadFilesStep(link, destination, true);
        }

        private IProcessStep UpdateFrameworkStep()
        {
            // The framework installer is stored in the temp folder under a fixed file name.
            var destination = Path.Combine(ProcessDto.TempPath.Path, @"ndp461.exe");
            return new UpdateFrameworkVersionStep(destination);
        }

        private IProcessStep InstallNet6Step()
        {
            var destination = Path.Combine(ProcessDto.TempPath.Path, @"net6.exe");
            return new InstallNet6RuntimeStep(destination);
        }

        private IProcessStep SetMigratedBraredexPlayRegistryFlag()
        {
            return new SetMigratedBraredexPlayRegistryFlagStep();
        }        
    }
}
