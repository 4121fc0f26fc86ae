using System;
using System.Linq;
using System.Xaml;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Base.LoC;
using Newtonsoft.Json;
using System.Globalization;

namespace SetupWPF.Model.Install.Initialization
{
    public class InitializeLocaliserStep : IProcessStep
    {
        #region Events

        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;

        #endregion

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            UserDataStorageManager storageManager = App.Get<UserDataStorageManager>();
            string locale = storageManager.Locale;
            if (locale != null)
            {
                Localizer.Language = MapLanquageNameToLanquage(locale);
                Logger.Log($"Set locale({locale}) from user data storage");
            }
            else
            {
                if (Payload.Data == null)
                {
                    Localizer.Language = GetSystemLanguage();
                }
                else
                {
                    Localizer.Language = GetPayloadLanguage();
                }
            }
            OnProgress?.Invoke(1);
            Finish?.Invoke(this, EventArgs.Empty);
        }

        private Language GetPayloadLanguage()
        {
            var languageId = Payload.Data.LanguageId;
            if (!Enum.IsDefined(typeof(Language), languageId))
            {
                return Language.EN;
            }
            else
            {
                return (Language)languageId;
            }
        }

        private Language GetSystemLanguage()
        {
            var installData = App.Get<WindowsRegistry>().InstallData;

            Logger.Log($"GetSystemLanguage :{installData.Language} ({installData.Language.ToString()})");
            if (installData.InstalledFolder != null && installData.Version != null)
            {
                return installData.Language;
            }
            else
            {
                string currentCulture = CultureInfo.CurrentCulture.Parent.Name;
                return MapLanquageNameToLanquage(currentCulture);
            }
        }
        
        private static Language MapLanquageNameToLanquage(string cultureName)
        {
            Language language = Language.EN;
            switch (cultureName)
            {
                case "ru":
                    language = Language.RU;
                    break;
                case "de":
                    language = Language.DE;
                    break;
                case "fr":
                    language = Language.FR;
                    break;
                case "es":
                    language = Language.ES;
                    break;
                case "it":
                    language = Language.IT;
                    break;
                case "ja":
                    language = Language.JA;
                    break;
                case "ko":
                    language = Language.KO;
                    break;
                case "tr":
                    language = Language.TR;
                    break;
                default:
                    language = Language.EN;
                    break;
            }

            return language;
        }
    }
}
