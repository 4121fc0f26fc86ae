/*
 * Holds the English UI strings as one dictionary from LocalizationKeys values to text. The static
 * constructor fills it once, before the first use of the class, and GetLocalization hands out that
 * same instance. Several values are format strings with a {0} slot, one carries inline markup, and
 * some keys share identical text.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.EN
{
    public static class ENLocalization
    {
        /// <summary>
        /// Mutable and shared: every caller of GetLocalization sees the same object, so a change by
        /// one caller is visible to all.
        /// </summary>
        private static readonly Dictionary<string, string> _localization;

        static ENLocalization()
        {
            // Add throws on a repeated key, so two LocalizationKeys members with the same string
            // value would make the type initializer fail, and every later use of the class would
            // throw TypeInitializationException.
            _localization = new Dictionary<string, string>();
            _localization.Add(LocalizationKeys.installation_location, "Installation Location:");
            _localization.Add(LocalizationKeys.add_desktop_shortcut, "Add Desktop Shortcut");
            _localization.Add(LocalizationKeys.add_start_menu_shortcut, "Add Start Menu Shortcut");
            _localization.Add(LocalizationKeys.run_on_start, "Run Braredex Play when the computer starts");
            _localization.Add(LocalizationKeys.change, "Change");
            _localization.Add(LocalizationKeys.continue_key, "Continue");
            // The value embeds a Run element with a colour, a MouseClick handler name and its own
            // text, so whatever shows it must parse that markup rather than print it as-is.
            _localization.Add(LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "I have read and accept the <Run Foreground=\"#05b8bb\" MouseClick=\"OnMouseClick\" Text=\"Terms of Service & Privacy Policy\"/>");
            _localization.Add(LocalizationKeys.installing, "Installing");
            _localization.Add(LocalizationKeys.downloading_files, "Downloading files");
            _localization.Add(LocalizationKeys.deleting_temporary_files, "Deleting temporary files");
            _localization.Add(LocalizationKeys.unpacking_files, "Unpacking files");
            _localization.Add(LocalizationKeys.installation_complete, "Installation complete");
            _localization.Add(LocalizationKeys.play, "Play");
            _localization.Add(LocalizationKeys.installation_failed, "Installation Interrupted");
            _localization.Add(LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Are you sure you want to delete Braredex Play?");
            // The delete and cancel dialogs use separate key pairs with the same Yes and No text,
            // so each pair can be changed on its own.
            _localization.Add(LocalizationKeys.delete_yes, "Yes");
            _localization.Add(LocalizationKeys.delete_no, "No");
            _localization.Add(LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "We're sad to hear that! Why are you deleting Braredex Play, and what can we change to improve it?");
            _localization.Add(LocalizationKeys.technical_issues, "Technical issues");
            _localization.Add(LocalizationKeys.game_are_disappointing, "The games are disappointing");
            _localization.Add(LocalizationKeys.difficult_to_use, "Difficult to use");
            _localization.Add(LocalizationKeys.other_reasons, "Other reasons");
            _localization.Add(LocalizationKeys.comment, "Comment");
            _localization.Add(LocalizationKeys.submit, "Submit");
            _localization.Add(LocalizationKeys.cancel_installation, "Cancel installation?");
            _localization.Add(LocalizationKeys.cancel_yes, "Yes");
            _localization.Add(LocalizationKeys.cancel_no, "No");
            _localization.Add(LocalizationKeys.try_again, "Retry");
            _localization.Add(LocalizationKeys.deleting_braredex_play, "Deleting Braredex Play");
            _localization.Add(LocalizationKeys.select_destination_path, "Select location");
            _localization.Add(LocalizationKeys.select, "Select");
            _localization.Add(LocalizationKeys.accept, "Accept");
            // The decline key shows Back, not a word matching its name.
            _localization.Add(LocalizationKeys.decline, "Back");
            _localization.Add(LocalizationKeys.installation_braredex_play, "Install Braredex Play");
            // {0} takes the megabytes to free and must be filled with string.Format; any literal
            // brace added to this text would need doubling to survive formatting.
            _localization.Add(LocalizationKeys.not_enough_disk_space, "Not enough disk space in the selected destination. Free up {0} MB or select another destination.");
            _localization.Add(LocalizationKeys.permissions_denied, "Braredex Play can't be installed in this folder. Please select another one and retry.");
            _localization.Add(LocalizationKeys.new_folder, "New Folder");
            _localization.Add(LocalizationKeys.folder_already_exists, "Folder creation failed: There's already a folder with the same name. Please select another name and try again.");
            // Same sentence as newer_version_installed below; the two keys are independent
            // entries.
            _localization.Add(LocalizationKeys.new_version_available, "Your current version of the application is newer than the one you are trying to install now.");
            // Each disk-space string takes one number in {0}: gigabytes here and for available
            // space, megabytes in the Mb variant.
            _localization.Add(LocalizationKeys.discSpaceRequired, "Space Required: {0} GB");
            _localization.Add(LocalizationKeys.discSpaceRequiredMb, "Space Required: {0} MB");
            _localization.Add(LocalizationKeys.discSpaceAvailable, "{0} GB Available");
            _localization.Add(LocalizationKeys.newer_version_installed, "Your current version of the application is newer than the one you are trying to install now.");
            _localization.Add(LocalizationKeys.same_version_installed, "This application is already installed on your computer");
            _localization.Add(LocalizationKeys.uninstallApp, "Uninstall Braredex Play");
            _localization.Add(LocalizationKeys.keepContent, "Keep all data (for reinstallation)");
            // Same text as keepContent; this two-line variant has no line break of its own in the
            // value.
            _localization.Add(LocalizationKeys.keepContentTwoLines, "Keep all data (for reinstallation)");
            _localization.Add(LocalizationKeys.deleteAll, "Delete all games and clear data");
            _localization.Add(LocalizationKeys.uninstall, "Uninstall");
            _localization.Add(LocalizationKeys.launch, "Launch");
            _localization.Add(LocalizationKeys.update, "Update");
            _localization.Add(LocalizationKeys.convert_and_launch_message, "A version of the Braredex Play Launcher is already installed on your PC. Click 'Update' to upgrade it to a fully-featured version of Braredex Play.");
            // Three strings for the antivirus prompt: its title, its explanation and the question
            // above its comment field.
            _localization.Add(LocalizationKeys.antivirusQuestionaryTitle, "Your antivirus may be accidentally blocking us. Please open it and make an exception for Braredex Play, or disable it for just a minute. Then, try again!");
            _localization.Add(LocalizationKeys.antivirusQuestionaryDescription, "Let us know your antivirus software so we can reach out to that company and ensure this problem is resolved going forward.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryComment, "What antivirus are you using?");
            _localization.Add(LocalizationKeys.installer_version_is_outdated_title, "Old Installer Detected");
            _localization.Add(LocalizationKeys.installer_version_is_outdated, "We're sorry, but this installer is out of date. Please take a moment to download a new one.");
            _localization.Add(LocalizationKeys.download, "Download");
            // Error dialogs pair a key ending in _title with a body key of the same stem.
            _localization.Add(LocalizationKeys.no_internet_connection_title, "No Internet Connection");
            _localization.Add(LocalizationKeys.no_internet_connection, "Please check your internet connection and try again");
            _localization.Add(LocalizationKeys.something_went_wrong_title, "Something went wrong");
            // Refers to an error code shown below the message; error_code supplies the label for
            // that code.
            _localization.Add(LocalizationKeys.something_went_wrong, "Failed to connect to server. Please retry. If the issue persists, please go to our Support page, submit a ticket, and attach the error code below.");
            _localization.Add(LocalizationKeys.error_code, "Error code:");
            // Names one specific game title rather than the application, unlike
            // installation_braredex_play above.
            _localization.Add(LocalizationKeys.installation_raid, "Installing Raid: Shadow Legends");
            _localization.Add(LocalizationKeys.cancel, "Cancel");
            _localization.Add(LocalizationKeys.advanced_options, "Advanced Options");
            _localization.Add(LocalizationKeys.already_mobile_text, "Already a mobile player?");
            _localization.Add(LocalizationKeys.follow_this_steps, "Follow these steps:");
        }

        /// <summary>
        /// Returns the stored instance, not a copy. Reading a key absent here through the indexer
        /// throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            return _localization;
        }
    }
}
