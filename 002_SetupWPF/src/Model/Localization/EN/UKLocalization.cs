/*
 * Maps each LocalizationKeys member used by the installer and uninstaller screens to its Ukrainian
 * text. The entries cover choosing the install location, shortcuts, download and unpack progress,
 * uninstall feedback, disk-space and version checks, network errors and the cancel prompt. The
 * type initializer builds the whole table once, and GetLocalization returns that one instance on
 * each call, so every caller reads and writes the same object. Some values are composite format
 * strings with a {0} slot, and the terms-of-service value holds a <Run .../> markup fragment as
 * literal characters. The other three language tables use the same key set, so a key added here
 * stays absent from them until it is added there too.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.EN
{
    /// <summary>
    /// Being static, the class has no instances and no constructor of its own. Its only state is
    /// the field below, which the runtime initializes before the first access to any member. If
    /// that initialization throws, for example on a duplicate key, the exception surfaces wrapped
    /// in TypeInitializationException. Every later access to the class then throws again for the
    /// rest of the application domain's lifetime, so one bad entry disables all Ukrainian text
    /// rather than a single message.
    /// </summary>
    public static class UKLocalization
    {
        /// <summary>
        /// The collection initializer calls Add once per pair, top to bottom, on a dictionary that
        /// uses the default case-sensitive ordinal string comparer. Add throws ArgumentException
        /// when two entries have equal key strings and ArgumentNullException for a null key, so a
        /// copy-pasted entry breaks the whole table instead of overwriting the earlier one. Values
        /// may repeat, as delete_yes and cancel_yes do. The readonly modifier fixes only the
        /// reference, and the contents stay mutable. The \" escapes keep the Run attribute values
        /// inside one C# literal. Formatting not_enough_disk_space with string.Format and 500
        /// yields text ending "Звільни до 500 МБ або вибери інший диск."
        /// </summary>
        private static readonly Dictionary<string, string> _localization = new Dictionary<string, string>()
        {
            {
                LocalizationKeys.installation_location, "Розташування:"
            },
            {
                LocalizationKeys.select_destination_path, "Вибери розташування"
            },
            {
                LocalizationKeys.select, "Обрати"
            },
            {
                LocalizationKeys.change, "Змінити"
            },
            {
                LocalizationKeys.continue_key, "Продовжити"
            },
            {
                LocalizationKeys.add_desktop_shortcut, "Створити ярлик на робочому столі"
            },
            {
                LocalizationKeys.add_start_menu_shortcut, "Створити ярлик у меню \"Пуск\""
            },
            {
                LocalizationKeys.run_on_start, "Запускати Braredex Play під час запуску Windows"
            },
            {
                LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "Я приймаю умови <Run Foreground=\"#05b8bb\" MouseClick=\"OnMouseClick\" Text=\"Угоди користувача та Політики конфіденційності\" />"
            },
            {
                LocalizationKeys.installing, "Встановлення"
            },
            {
                LocalizationKeys.downloading_files, "Завантаження файлів"
            },
            {
                LocalizationKeys.deleting_temporary_files, "Видалення тимчасових файлів"
            },
            {
                LocalizationKeys.unpacking_files, "Розпакування файлів"
            },
            {
                LocalizationKeys.installation_complete, "Встановлення завершене"
            },
            {
                LocalizationKeys.play, "Грати"
            },
            {
                LocalizationKeys.installation_failed, "Встановлення перерване"
            },
            {
                LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Ти дійсно хочеш видалити застосунок?"
            },
            {
                LocalizationKeys.delete_yes, "Так"
            },
            {
                LocalizationKeys.delete_no, "Ні"
            },
            {
                LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "Дуже шкода! Будь ласка, розкажи, чому ти видаляєш Braredex Play і що б тобі хотілося змінити в застосунку."
            },
            {
                LocalizationKeys.technical_issues, "Технічні проблеми"
            },
            {
                LocalizationKeys.game_are_disappointing, "Ігри не відповідають сподіванням"
            },
            {
                LocalizationKeys.difficult_to_use, "Застосунком незручно користуватися"
            },
            {
                LocalizationKeys.other_reasons, "Інша причина"
            },
            {
                LocalizationKeys.comment, "Коментар:"
            },
            {
                LocalizationKeys.submit, "Відправити"
            },
            {
                LocalizationKeys.deleting_braredex_play, "Видалення Braredex Play"
            },
            {
                LocalizationKeys.cancel_installation, "Перервати встановлення?"
            },
            {
                LocalizationKeys.cancel_yes, "Так"
            },
            {
                LocalizationKeys.cancel_no, "Ні"
            },
            {
                LocalizationKeys.try_again, "Повторити спробу"
            },
            {
                LocalizationKeys.accept, "Приймаю"
            },
            {
                LocalizationKeys.decline, "Назад"
            },
            {
                LocalizationKeys.installation_braredex_play, "Встановлення Braredex Play"
            },
            {
                LocalizationKeys.not_enough_disk_space, "Недостатньо місця на вибраному диску. Звільни до {0} МБ або вибери інший диск."
            },
            {
                LocalizationKeys.permissions_denied, "Braredex Play неможливо встановити в цю папку. Вибери іншу та спробуй знову."
            },
            {
                LocalizationKeys.new_folder, "Нова папка"
            },
            {
                LocalizationKeys.folder_already_exists, "Папка з цим ім'ям уже є. Вибери інше та спробуй знову."
            },
            {
                LocalizationKeys.new_version_available, "Схоже, ти намагаєшся встановити старішу версію застосунку, ніж вже встановлено."
            },
            {
                LocalizationKeys.discSpaceRequired, "Необхідно: {0} ГБ"
            },
            {
                LocalizationKeys.discSpaceRequiredMb, "Необхідно: {0} МБ"
            },
            {
                LocalizationKeys.discSpaceAvailable, "Вільно: {0} ГБ"
            },
            {
                LocalizationKeys.newer_version_installed, "У тебе вже встановлено новішу версію застосунку."
            },
            {
                LocalizationKeys.same_version_installed, "Цей застосунок уже встановлено на твій комп'ютер."
            },
            // Uninstall part
            {
                LocalizationKeys.uninstallApp, "Видалення Braredex Play"
            },
            {
                LocalizationKeys.keepContent, "Зберегти всі дані (для повторного встановлення застосунку)"
            },
            {
                LocalizationKeys.keepContentTwoLines, "Зберегти всі дані (для повторного встановлення застосунку)"
            },
            {
                LocalizationKeys.deleteAll, "Видалити всі дані та ігри"
            },
            {
                LocalizationKeys.uninstall, "Видалити"
            },
            
            // Installation has been completed
            {
                LocalizationKeys.launch, "Запустити"
            },
            {
                LocalizationKeys.update, "Оновити"
            },
            {
                LocalizationKeys.convert_and_launch_message, "На твоєму комп'ютері вже встановлено Braredex Play. Натисни «Оновити», щоб покращити застосунок до повної версії та отримати доступ до всіх функцій."
            },
            // Antivirus blocking
            {
                LocalizationKeys.antivirusQuestionaryTitle, "Встановлення може бути заблоковано твоїм антивірусом. Щоб усунути проблему, відкрий його і додай Braredex Play у список винятків або вимкни захист на кілька хвилин. Потім спробуй знову."
            },
            {
                LocalizationKeys.antivirusQuestionaryDescription, "Будь ласка, вкажи назву твого антивірусу, щоб ми могли звернутися до виробника для вирішення цієї проблеми."
            },
            {
                LocalizationKeys.antivirusQuestionaryComment, "Яким антивірусом ти користуєшся?"
            },
            // Outdated Installer
            {
                LocalizationKeys.installer_version_is_outdated_title, "Потрібна нова програма установлення"
            },
            {
                LocalizationKeys.installer_version_is_outdated, "На жаль, поточна версія програми установлення застаріла. Будь ласка, скачай нову версію!"
            },
            {
                LocalizationKeys.download, "Завантажити"
            },


            // Internet connection errors
            {
                LocalizationKeys.no_internet_connection_title, "Немає з'єднання з інтернетом"
            },
            {
                LocalizationKeys.no_internet_connection, "Перевір підключення до мережі та спробуй ще раз."
            },
            {
                LocalizationKeys.something_went_wrong_title, "Сталася помилка"
            },
            {
                LocalizationKeys.something_went_wrong, "Не вдалося під'єднатися до сервера. Будь ласка, спробуй знову. Якщо це не вирішить проблеми, створи заяву для служби підтримки та вкажи код помилки."
            },

            {
                LocalizationKeys.error_code, "Код помилки:"
            },
            
            {
                LocalizationKeys.installation_raid, "Встановлення Raid: Shadow Legends"
            },
            
            // Cancel Installation
            {
                LocalizationKeys.cancel, "Скасувати"
            },
            {
                LocalizationKeys.advanced_options, "Додаткові параметри"
            },
            {
                LocalizationKeys.already_mobile_text, "Уже граєш на мобільному?"

            },
            {
                LocalizationKeys.follow_this_steps, "Виконай такі кроки:"
            }
        };
        
        /// <summary>
        /// Hands out the shared table itself, not a snapshot. Reading an absent key through the
        /// indexer throws KeyNotFoundException, while TryGetValue returns false, so a caller that
        /// may ask for a key not listed here should use the latter. Any Add, Remove or indexer
        /// assignment made through the result changes the text that every other caller sees,
        /// because they all hold the same reference. The result is never null, since the field is
        /// assigned in its declaration.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            // Returning the field directly means every call yields the same object, so
            // ReferenceEquals(GetLocalization(), GetLocalization()) is true and no call allocates.
            // The dictionary was already filled by the type initializer before this line can run,
            // so callers never observe a partly built table.
            return _localization;
        }
    }
}
