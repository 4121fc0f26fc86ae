/*
 * Builds the German text table for the installer's screens. A static constructor fills one
 * Dictionary that maps each LocalizationKeys string to its German wording, and GetLocalization
 * hands out that same instance. The runtime runs the static constructor once, before the first
 * call to GetLocalization returns, so callers never see a half-filled table. Looking up a key that
 * is absent here with the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.DE
{
    public static class DELocalization
    {
        /// <summary>
        /// Being readonly fixes only the reference. The dictionary itself stays mutable, and
        /// GetLocalization returns this exact object, so an Add, Remove or overwrite by any caller
        /// changes what every later caller reads.
        /// </summary>
        private static readonly Dictionary<string, string> _localization;

        /// <summary>
        /// Returns the shared instance itself, not a copy, so repeated calls yield the same object.
        /// Lookups use the default string comparer, which is ordinal and case-sensitive. A key that
        /// differs from its LocalizationKeys value only in letter case finds nothing.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            return _localization;
        }

        /// <summary>
        /// Runs once per application domain, on first use of the class. Add throws
        /// ArgumentException for a key already present and ArgumentNullException for a null key.
        /// Either one escaping a static constructor surfaces as TypeInitializationException, and
        /// every later access to the class fails the same way. Two LocalizationKeys members that
        /// share one string value would therefore break the whole German table, not just one entry.
        /// </summary>
        static DELocalization()
        {
            _localization = new Dictionary<string, string>();

            _localization.Add(LocalizationKeys.installation_location, "Installationsort:");
            _localization.Add(LocalizationKeys.select_destination_path, "Ort auswählen");
            _localization.Add(LocalizationKeys.select, "Wählen");
            _localization.Add(LocalizationKeys.change, "Ändern");
            _localization.Add(LocalizationKeys.continue_key, "Weiter");
            _localization.Add(LocalizationKeys.add_desktop_shortcut, "Desktop-Shortcut hinzufügen");
            _localization.Add(LocalizationKeys.add_start_menu_shortcut, "Shortcut zum Startmenü hinzufügen");
            _localization.Add(LocalizationKeys.run_on_start, "Braredex Play bei Systemstart ausführen");
            // This value is markup, not plain text: it embeds a Run element whose attribute values
            // sit in escaped double quotes and whose MouseClick attribute names OnMouseClick. An
            // edit must keep the tag, the escapes and the attribute names intact and change only
            // the visible words, including those in Text.
            _localization.Add(LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "Ich habe die <Run Foreground=\"#05b8bb\" MouseClick=\"OnMouseClick\" Text=\"Servicebedingungen & Datenschutzrichtlinien\" /> gelesen");
            _localization.Add(LocalizationKeys.installing, "Installiere");
            _localization.Add(LocalizationKeys.downloading_files, "Dateien werden heruntergeladen");
            _localization.Add(LocalizationKeys.deleting_temporary_files, "Temporäre Dateien werden gelöscht");
            _localization.Add(LocalizationKeys.unpacking_files, "Entpacke Dateien");
            _localization.Add(LocalizationKeys.installation_complete, "Installation abgeschlossen");
            _localization.Add(LocalizationKeys.play, "Spielen");
            _localization.Add(LocalizationKeys.installation_failed, "Installation unterbrochen");
            _localization.Add(LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Möchtest du Braredex Play wirklich löschen?");
            _localization.Add(LocalizationKeys.delete_yes, "Ja");
            _localization.Add(LocalizationKeys.delete_no, "Nein");
            _localization.Add(LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "Das ist schade! Warum löschst du Braredex Play und was können wir ändern, um es zu verbessern?");
            _localization.Add(LocalizationKeys.technical_issues, "Technische Probleme");
            _localization.Add(LocalizationKeys.game_are_disappointing, "Die Spiele sind enttäuschend");
            _localization.Add(LocalizationKeys.difficult_to_use, "Nicht nutzerfreundlich");
            _localization.Add(LocalizationKeys.other_reasons, "Andere Gründe");
            _localization.Add(LocalizationKeys.comment, "Kommentar");
            _localization.Add(LocalizationKeys.submit, "Absenden");
            _localization.Add(LocalizationKeys.deleting_braredex_play, "Braredex Play wird gelöscht");
            _localization.Add(LocalizationKeys.cancel_installation, "Installation abbrechen?");
            _localization.Add(LocalizationKeys.cancel_yes, "Ja");
            _localization.Add(LocalizationKeys.cancel_no, "Nein");
            _localization.Add(LocalizationKeys.try_again, "Erneut versuchen");
            _localization.Add(LocalizationKeys.accept, "Akzeptieren");
            _localization.Add(LocalizationKeys.decline, "Zurück");
            _localization.Add(LocalizationKeys.installation_braredex_play, "Installiere Braredex Play");
            // The {0} placeholder follows .NET composite format syntax, so formatting with 250
            // yields 'Schaffe 250 MB Platz' in the middle of the sentence. Any literal brace added
            // to such a value would have to be doubled, or formatting throws FormatException.
            _localization.Add(LocalizationKeys.not_enough_disk_space, "Nicht genug Platz am gewählten Ort. Schaffe {0} MB Platz oder wähle eine andere Stelle.");
            _localization.Add(LocalizationKeys.permissions_denied, "Braredex Play kann nicht in diesem Ordner installiert werden. Bitte wähle einen anderen Ordner und versuche es erneut.");
            _localization.Add(LocalizationKeys.new_folder, "Neuer Ordner");
            _localization.Add(LocalizationKeys.folder_already_exists, "Order konnte nicht erstellt werden: Es gibt bereits einen Ordner mit diesem Namen. Bitte wähle einen anderen Namen und probiere es erneut.");
            _localization.Add(LocalizationKeys.new_version_available, "Deine aktuelle Version dieser App ist neuer als die, welche du gerade zu installieren versuchst.");
            // Each of these three size strings takes one argument, and the unit is fixed in the
            // text: GB for the first two, MB for the third. Formatting discSpaceRequiredMb with
            // 850 gives 'Speicher-Bedarf: 850 MB'.
            _localization.Add(LocalizationKeys.discSpaceAvailable, "{0} GB verfügbar");
            _localization.Add(LocalizationKeys.discSpaceRequired, "Speicher-Bedarf: {0} GB");
            _localization.Add(LocalizationKeys.discSpaceRequiredMb, "Speicher-Bedarf: {0} MB");
            // Values need not be unique. This text repeats new_version_available word for word,
            // yet the two keys stay independent, so changing one wording leaves the other as it
            // is.
            _localization.Add(LocalizationKeys.newer_version_installed, "Deine aktuelle Version dieser App ist neuer als die, welche du gerade zu installieren versuchst.");
            _localization.Add(LocalizationKeys.same_version_installed, "Diese Anwendung ist bereits auf deinem Computer installiert");
            _localization.Add(LocalizationKeys.uninstallApp, "Braredex Play deinstallieren");
            _localization.Add(LocalizationKeys.keepContent, "Alle Daten speichern (für Neuinstallation)");
            _localization.Add(LocalizationKeys.keepContentTwoLines, "Alle Daten speichern (für Neuinstallation)");
            _localization.Add(LocalizationKeys.deleteAll, "Alle Spiele und Daten löschen");
            _localization.Add(LocalizationKeys.uninstall, "Deinstallieren");
            _localization.Add(LocalizationKeys.launch, "Starten");
            _localization.Add(LocalizationKeys.update, "Aktualisieren");
            // The German quotation marks are ordinary Unicode characters in a C# string and need
            // no escaping, unlike the straight double quotes inside the markup entry.
            _localization.Add(LocalizationKeys.convert_and_launch_message, "Eine Version des Braredex Play Launchers ist bereits auf deinem PC installiert. Klicke auf „Aktualisieren“, um auf die Vollversion von Braredex Play zu wechseln.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryTitle, "Eventuell blockiert dein Antivirus-Programm uns. Bitte öffne es und richte eine Ausnahme für Braredex Play ein oder deaktiviere es einen Moment. Probier's noch einmal!");
            _localization.Add(LocalizationKeys.antivirusQuestionaryDescription, "Teile uns mit, welche Antivirus-Software du nutzt, damit wir mit dem Unternehmen sprechen und das Problem beheben können.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryComment, "Welches Antivirus-Programm nutzt du?");
            _localization.Add(LocalizationKeys.installer_version_is_outdated_title, "Veraltetes Installationsprogramm");
            _localization.Add(LocalizationKeys.installer_version_is_outdated, "Leider ist dieses Installationsprogramm zu alt. Bitte lade eine aktuelle Version herunter.");
            _localization.Add(LocalizationKeys.download, "Download");
            _localization.Add(LocalizationKeys.no_internet_connection_title, "Keine Internetverbindung");
            _localization.Add(LocalizationKeys.no_internet_connection, "Bitte prüfe deine Internetverbindung und versuche es erneut");
            _localization.Add(LocalizationKeys.something_went_wrong_title, "Etwas ist schiefgelaufen");
            _localization.Add(LocalizationKeys.something_went_wrong, "Verbindung zum Server fehlgeschlagen. Bitte versuche es erneut. Wenn das Problem weiterhin besteht, rufe unsere Support - Seite auf, sende eine Anfrage und kopiere den Fehlercode unten in deinen Anfragetext.");
            _localization.Add(LocalizationKeys.error_code, "Fehlercode:");
            _localization.Add(LocalizationKeys.installation_raid, "Installiere Raid: Shadow Legends");
            _localization.Add(LocalizationKeys.cancel, "Abbrechen");
            _localization.Add(LocalizationKeys.advanced_options, "Fortgeschrittene Optionen");
            _localization.Add(LocalizationKeys.already_mobile_text, "Du spielst schon mobil?");
            // The order of the Add calls has no effect on lookups; what matters is that each key
            // is added exactly once.
            _localization.Add(LocalizationKeys.follow_this_steps, "Befolge diese Schritte:");
        }
    }
}
