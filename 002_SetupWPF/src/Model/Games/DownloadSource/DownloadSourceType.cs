namespace SetupWPF.Model.Games.DownloadSource
{
    // "sourceType" of api/tracker/sourcetype; the server's values are not known here.
    public enum DownloadSourceType
    {
    }
}
