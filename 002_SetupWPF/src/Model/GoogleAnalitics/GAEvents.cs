namespace SetupWPF.Model.GoogleAnalitics
{
    public static class GAEvents
    {
        public enum Action
        {
            Installer
        }

        public enum Label
        {
            InstallStarted,
            AbortInstalling,
            AbortDownloading,
            LocationChanged,
            Continiue
        }
    }
}
