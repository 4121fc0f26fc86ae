using System.Collections.Generic;
using SetupWPF.Model.Localization.DE;
using SetupWPF.Model.Localization.EN;
using SetupWPF.Model.Localization.ES;
using SetupWPF.Model.Localization.FR;
using SetupWPF.Model.Localization.JP;
using SetupWPF.Model.Localization.RU;
using SetupWPF.Model.Localization.TR;

namespace SetupWPF.Model.Localization
{
    public static class Localizer
    {
        public static Language Language { get; set; } = Language.EN;

        // The raw text for the current language; missing keys fall back to English, then to the key.
        public static string Localize(string key)
        {
            string text;
            if (GetLocalization(Language).TryGetValue(key, out text))
            {
                return text;
            }

            if (ENLocalization.GetLocalization().TryGetValue(key, out text))
            {
                return text;
            }

            return key;
        }

        public static string Localize(string key, params object[] args)
        {
            return string.Format(Localize(key), args);
        }

        private static Dictionary<string, string> GetLocalization(Language language)
        {
            switch (language)
            {
                case Language.RU:
                    return RULocalization.GetLocalization();
                case Language.DE:
                    return DELocalization.GetLocalization();
                case Language.FR:
                    return FRLocalization.GetLocalization();
                case Language.ES:
                    return ESLocalization.GetLocalization();
                case Language.JA:
                    return JPLocalization.GetLocalization();
                case Language.KO:
                    // The Korean dictionary lives in the RU folder and namespace.
                    return KOLocalization.GetLocalization();
                case Language.TR:
                    return TRLocalization.GetLocalization();
                default:
                    // No Italian dictionary.
                    return ENLocalization.GetLocalization();
            }
        }
    }
}
