namespace SetupWPF.Model.Install.Update
{
    // "updateType" of AppVersionInfoDto (Json.NET reads it from a name or a number).
    public enum UpdateType
    {
        Full,
        Partial
    }
}
