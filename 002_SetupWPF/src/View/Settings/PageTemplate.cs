namespace SetupWPF.View.Settings
{
    public enum PageTemplate
    {
        Default = 0,
        GameTheme = 1
    }
}
