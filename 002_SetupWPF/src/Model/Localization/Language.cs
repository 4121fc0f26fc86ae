namespace SetupWPF.Model.Localization
{
    // Stored as int in the registry and read from the payload's LanguageId;
    // the name (lower-cased) goes into the themes URL.
    public enum Language
    {
        EN = 0,
        RU = 1,
        DE = 2,
        FR = 3,
        ES = 4,
        IT = 5,
        JA = 6,
        KO = 7,
        TR = 8
    }
}
