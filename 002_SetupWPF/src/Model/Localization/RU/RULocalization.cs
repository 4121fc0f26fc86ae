/*
 * Maps each LocalizationKeys member used by the installer and uninstaller screens to its Russian
 * text, keeping the same key set and order as the Ukrainian, Japanese and Korean tables. The type
 * initializer builds the dictionary once, and GetLocalization returns that one shared instance on
 * every call. Several values are composite format strings whose {0} the caller fills, for example
 * with a size in megabytes or gigabytes. The terms-of-service value embeds a <Run .../> fragment
 * with Foreground, MouseClick and Text attributes as literal text. One title carries a trailing
 * no-break space that is part of its value.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.RU
{
    /// <summary>
    /// The class is static, so the runtime initializes its single field before the first access to
    /// any member, and no instance can be created. If that initialization throws, for instance
    /// because of a duplicate key, the exception arrives as TypeInitializationException. Every
    /// later use of the class throws the same way for the lifetime of the application domain.
    /// </summary>
    public static class RULocalization
    {
        private static readonly Dictionary<string, string> _localization = new Dictionary<string, string>()
        {
            {
                LocalizationKeys.installation_location, "Путь установки:"
            }, 
            {
                LocalizationKeys.select_destination_path, "Выберите путь установки"
            },
            {
                LocalizationKeys.select, "Выбрать"
            },
            {
                LocalizationKeys.change, "Изменить"
            },
            {
                LocalizationKeys.continue_key, "Продолжить"
            },
            {
                LocalizationKeys.add_desktop_shortcut, "Создать ярлык на рабочем столе"
            },
            {
                LocalizationKeys.add_start_menu_shortcut, "Создать ярлык в меню \"Пуск\""
            },
            {
                LocalizationKeys.run_on_start, "Запускать Braredex Play при запуске Windows"
            }, 
            {
                LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "Я принимаю условия <Run Foreground=\"#05b8bb\" MouseClick=\"OnMouseClick\" Text=\"Пользовательского соглашения и Положения о конфиденциальной информации\" />"
            },
            {
                LocalizationKeys.installing, "Установка"
            },
            {
                LocalizationKeys.downloading_files, "Скачивание файлов"
            },
            {
                LocalizationKeys.deleting_temporary_files, "Удаление временных файлов"
            },
            {
                LocalizationKeys.unpacking_files, "Распаковка файлов"
            },
            {
                LocalizationKeys.installation_complete, "Установка завершена"
            },
            {
                LocalizationKeys.play, "Играть"
            },
            {
                LocalizationKeys.installation_failed, "Установка прервана"
            },
            {
                LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Ты точно хочешь удалить приложение?"
            },
            {
                LocalizationKeys.delete_yes, "Да"
            },
            {
                LocalizationKeys.delete_no, "Нет"
            },
            {
                LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "Очень жаль! Пожалуйста, расскажи, почему ты удаляешь Braredex Play и что бы тебе хотелось изменить в приложении."
            },
            {
                LocalizationKeys.technical_issues, "Технические проблемы"
            },
            {
                LocalizationKeys.game_are_disappointing, "Игры не соответствуют ожиданиям"
            },
            {
                LocalizationKeys.difficult_to_use, "Приложением неудобно пользоваться"
            },
            {
                LocalizationKeys.other_reasons, "Другая причина"
            },
            {
                LocalizationKeys.comment, "Комментарий"
            },
            {
                LocalizationKeys.submit, "Отправить"
            },
            {
                LocalizationKeys.deleting_braredex_play, "Идет удаление Braredex Play"
            },
            {
                LocalizationKeys.cancel_installation, "Прервать установку?"
            },
            {
                LocalizationKeys.cancel_yes, "Да"
            },
            {
                LocalizationKeys.cancel_no, "Нет"
            },
            {
                LocalizationKeys.try_again, "Повторить попытку"
            },
            {
                LocalizationKeys.accept, "Принимаю"
            },
            {
                LocalizationKeys.decline, "Назад"
            },
            {
                LocalizationKeys.installation_braredex_play, "Установка Braredex Play"
            },
            {
                LocalizationKeys.not_enough_disk_space, "Недостаточно места на выбранном диске. Освободи до {0} МБ или выбери другой диск."
            },
            {
                LocalizationKeys.permissions_denied, "Приложение Braredex Play не может быть установлено в данную папку. Выбери другую папку и повтори попытку."
            },
            {
                LocalizationKeys.new_folder, "Новая папка"
            },
            {
                LocalizationKeys.folder_already_exists, "Папка с таким именем уже существует. Выбери другое название для папки и повтори попытку."
            },
            {
                LocalizationKeys.new_version_available, "Похоже, ты пытаешься установить более старую версию приложения, чем уже установлена."
            },
            {
                LocalizationKeys.discSpaceRequired, "Необходимо: {0} ГБ"
            },
            {
                LocalizationKeys.discSpaceRequiredMb, "Необходимо: {0} МБ"
            },
            {
                LocalizationKeys.discSpaceAvailable, "Свободно: {0} ГБ"
            },
            {
                LocalizationKeys.newer_version_installed, "У тебя уже установлена более новая версия приложения."
            },
            {
                LocalizationKeys.same_version_installed, "Это приложение уже установлено на твой компьютер"
            },
            // Uninstall part
            {
                LocalizationKeys.uninstallApp, "Удаление Braredex Play"
            },
            {
                LocalizationKeys.keepContent, "Сохранить все данные (для переустановки приложения)"
            },
            {
                LocalizationKeys.keepContentTwoLines, "Сохранить все данные (для переустановки приложения)"
            },
            {
                LocalizationKeys.deleteAll, "Удалить все данные и игры"
            },
            {
                LocalizationKeys.uninstall, "Удалить"
            },
            
            // Installation has been completed
            {
                 LocalizationKeys.launch, "Запустить"
            },
            {
                 LocalizationKeys.update, "Обновить"
            },
            {
                LocalizationKeys.convert_and_launch_message, "На твоем компьютере уже установлен лаунчер Braredex Play. Нажми «Обновить», чтобы улучшить приложение до полной версии и получить доступ ко всем функциям."
            },
            // Antivirus blocking
            {
                LocalizationKeys.antivirusQuestionaryTitle, "Возможно, установка заблокирована твоей антивирусной программой. Чтобы устранить проблему, открой антивирус и добавь Braredex Play в список исключений или отключи защиту на несколько минут, необходимых для установки. После этого повтори попытку."
            },
            {
                LocalizationKeys.antivirusQuestionaryDescription, "Пожалуйста, сообщи нам название твоего антивируса, чтобы мы могли связаться с производителем для решения этой проблемы в будущем."
            },
            {
                LocalizationKeys.antivirusQuestionaryComment, "Каким антивирусом ты пользуешься?"
            },
            // Outdated Installer
            {
                LocalizationKeys.installer_version_is_outdated_title, "Требуется новая программа установки"
            },
            {
                LocalizationKeys.installer_version_is_outdated, "К сожалению, текущая версия программы установки устарела. Пожалуйста, скачай новую версию!"
            },
            {
                LocalizationKeys.download, "Скачать"
            },


            // Internet connection errors
            {
                LocalizationKeys.no_internet_connection_title, "Нет соединения с интернетом\u00A0"
            },
            {
                LocalizationKeys.no_internet_connection, "Проверь соединение и попробуй снова"
            },
            {
                LocalizationKeys.something_went_wrong_title, "Что-то пошло не так"
            },
            {
                LocalizationKeys.something_went_wrong, "Не удалось подключиться к серверу. Пожалуйста, повтори попытку. Если это не решит проблему, создай обращение в службу поддержки и укажи код ошибки."
            },

            {
                LocalizationKeys.error_code, "Код ошибки:"
            },
            
            {
                LocalizationKeys.installation_raid, "Установка Raid: Shadow Legends"
            },

            // Cancel Installation
            {
                LocalizationKeys.cancel, "Отменить"
            },
            {
                LocalizationKeys.advanced_options, "Дополнительные параметры"
            },
            {
                LocalizationKeys.already_mobile_text, "Уже играешь на мобильном?"

            },
            {
                LocalizationKeys.follow_this_steps, "Выполни следующие шаги:"
            }
        };
        
        /// <summary>
        /// Returns the shared dictionary, not a snapshot. A lookup through the indexer for a key
        /// absent from this table throws KeyNotFoundException, while TryGetValue returns false, so
        /// optional keys are safer read the latter way. Adding, removing or reassigning entries
        /// through the result changes the Russian text for every other caller, since all of them
        /// hold this same reference.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            // Returning the field directly makes every call reference-equal and allocation-free.
            // The content is whatever the type initializer put in, plus any changes callers have
            // made since.
            return _localization;
        }
    }
}
