namespace SetupWPF.Analytics
{
    // Collector event names; sent by name.
    public enum EventName
    {
        AdminPermissionsRequest,
        AdminPermissionsSucceed,
        WithoutAdminPermission,
        ApplicationExists,
        DownloadFile,
        FirstStartInstall,
        InstallChange,
        InstallClose,
        InstallContinue,
        StartBackgroundUpdate,
        StartInstall,
        StartInstallSilent,
        StartUpdateWithUi,
        UninstallApplication,
        MSPPConvertationWindowView,
        MSPPConvertationWindowUpdate,
        MSPPConvertationWindowCancel,
        MSPPConvertationWindowCancelСrossIcon
    }
}
