/*
 * Holds the French wording for the installer's screens in one Dictionary that maps
 * LocalizationKeys strings to display text. The runtime runs the static constructor once, before
 * the first call to GetLocalization, and that method then returns the same instance to every
 * caller. Some values are templates rather than finished text: several contain composite-format
 * placeholders, and one carries Run markup.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.FR
{
    public static class FRLocalization
    {
        /// <summary>
        /// The single French table. Readonly keeps the reference fixed once the static constructor
        /// has run, while the dictionary's contents stay writable by anyone holding the returned
        /// object.
        /// </summary>
        private static readonly Dictionary<string, string> _localization;

        /// <summary>
        /// No copy is made, so every caller receives and shares this one dictionary. Key matching
        /// is ordinal and case-sensitive under the default comparer, and the indexer throws
        /// KeyNotFoundException for a key not added below.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            return _localization;
        }

        /// <summary>
        /// Executes once, on first use of FRLocalization. Any Add that meets a key already inserted
        /// throws ArgumentException. That exception leaves the type unusable through
        /// TypeInitializationException for the rest of the application domain.
        /// </summary>
        static FRLocalization()
        {
            _localization = new Dictionary<string, string>();

            // Several entries, this one included, use the typographic apostrophe ’ while others
            // use the ASCII one. These are different characters, so a search or string comparison
            // written for one will not match the other.
            _localization.Add(LocalizationKeys.installation_location, "Emplacement de l’installation :");
            _localization.Add(LocalizationKeys.select_destination_path, "Choisis un emplacement");
            _localization.Add(LocalizationKeys.select, "Choisir");
            _localization.Add(LocalizationKeys.change, "Modifier");
            _localization.Add(LocalizationKeys.continue_key, "Poursuivre");
            _localization.Add(LocalizationKeys.add_desktop_shortcut, "Ajouter un raccourci sur le bureau");
            _localization.Add(LocalizationKeys.add_start_menu_shortcut, "Ajouter un raccourci dans le menu de démarrage");
            _localization.Add(LocalizationKeys.run_on_start, "Lancer Braredex Play lorsque l'ordinateur démarre");
            // The Run element here is literal markup inside the value, with escaped double quotes
            // around its attribute values and a MouseClick attribute naming OnMouseClick. A
            // wording change should touch only the visible French text, including Text, and leave
            // the tag and its escapes intact.
            _localization.Add(LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "J’ai lu et accepté les  <Run Foreground=\"#05b8bb\" MouseClick=\"OnMouseClick\" Text=\"Conditions d’utilisation et la Politique de confidentialité\" />");
            _localization.Add(LocalizationKeys.installing, "En cours d’installation...");
            _localization.Add(LocalizationKeys.downloading_files, "Téléchargement des fichiers");
            _localization.Add(LocalizationKeys.deleting_temporary_files, "Suppression des fichiers temporaires");
            _localization.Add(LocalizationKeys.unpacking_files, "Décompression des fichiers");
            _localization.Add(LocalizationKeys.installation_complete, "Installation terminée");
            _localization.Add(LocalizationKeys.play, "Jouer");
            _localization.Add(LocalizationKeys.installation_failed, "Installation interrompue");
            _localization.Add(LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Veux-tu vraiment supprimer Braredex Play ?");
            _localization.Add(LocalizationKeys.delete_yes, "Oui");
            _localization.Add(LocalizationKeys.delete_no, "Non");
            _localization.Add(LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "Nous sommes désolés de l’apprendre ! Pourquoi supprimes-tu Braredex Play et que pouvons-nous faire pour l’améliorer ?");
            _localization.Add(LocalizationKeys.technical_issues, "Problèmes techniques");
            _localization.Add(LocalizationKeys.game_are_disappointing, "Les jeux sont décevants");
            _localization.Add(LocalizationKeys.difficult_to_use, "Difficile à utiliser");
            _localization.Add(LocalizationKeys.other_reasons, "Autre raison");
            _localization.Add(LocalizationKeys.comment, "Commentaire");
            _localization.Add(LocalizationKeys.submit, "Envoyer");
            _localization.Add(LocalizationKeys.deleting_braredex_play, "Suppression de Braredex Play");
            _localization.Add(LocalizationKeys.cancel_installation, "Annuler l’installation ?");
            _localization.Add(LocalizationKeys.cancel_yes, "Oui");
            _localization.Add(LocalizationKeys.cancel_no, "Non");
            _localization.Add(LocalizationKeys.try_again, "Réessayer");
            _localization.Add(LocalizationKeys.accept, "Accepter");
            _localization.Add(LocalizationKeys.decline, "Retour");
            _localization.Add(LocalizationKeys.installation_braredex_play, "Installer Braredex Play");
            // The French unit is Mo, written after the placeholder. Formatting with 640 yields
            // 'Libère 640 Mo ou choisis une autre destination.', and the text assumes the argument
            // is in megabytes.
            _localization.Add(LocalizationKeys.not_enough_disk_space, "Pas assez d’espace sur le disque se trouvant à la destination choisie. Libère {0} Mo ou choisis une autre destination.");
            _localization.Add(LocalizationKeys.permissions_denied, "Braredex Play ne peut pas être installé dans ce dossier. Choisis-en un autre, puis réessaie.");
            _localization.Add(LocalizationKeys.new_folder, "Nouveau dossier");
            _localization.Add(LocalizationKeys.folder_already_exists, "Échec lors de la création du dossier : il existe déjà un dossier portant le même nom. Choisis un autre nom, puis réessaie.");
            _localization.Add(LocalizationKeys.new_version_available, "Ta version actuelle de l’application est plus récente que celle que tu essaies d’installer.");
            // These three size entries are added in a different order from the German and Spanish
            // tables. A Dictionary finds keys by hash, so the order of Add calls has no effect on
            // lookups. Formatting 5 into this value gives 'Espace requis : 5 Go'.
            _localization.Add(LocalizationKeys.discSpaceRequired, "Espace requis : {0} Go");
            _localization.Add(LocalizationKeys.discSpaceRequiredMb, "Espace requis : {0} Mo");
            _localization.Add(LocalizationKeys.discSpaceAvailable, "{0} Go disponibles");
            _localization.Add(LocalizationKeys.newer_version_installed, "Ta version actuelle de l’application est plus récente que celle que tu essaies d’installer.");
            _localization.Add(LocalizationKeys.same_version_installed, "Cette application est déjà installée sur ton ordinateur");
            _localization.Add(LocalizationKeys.uninstallApp, "Désinstaller Braredex Play");
            _localization.Add(LocalizationKeys.keepContent, "Conserver toutes les données (pour la réinstallation)");
            _localization.Add(LocalizationKeys.keepContentTwoLines, "Conserver toutes les données (pour la réinstallation)");
            _localization.Add(LocalizationKeys.deleteAll, "Supprimer tous les jeux et effacer les données");
            _localization.Add(LocalizationKeys.uninstall, "Désinstaller");
            _localization.Add(LocalizationKeys.launch, "Lancer");
            _localization.Add(LocalizationKeys.update, "Mettre à jour");
            _localization.Add(LocalizationKeys.convert_and_launch_message, "Une version du Lanceur Braredex Play est prête à être installée sur ton PC. Clique sur Mettre à jour pour obtenir une version de Braredex Play avec toutes les fonctionnalités.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryTitle, "Ton antivirus nous bloque peut-être par accident. Ouvre-le et crée une exception pour Braredex Play ou désactive-le pendant une minute. Puis réessaie !");
            _localization.Add(LocalizationKeys.antivirusQuestionaryDescription, "Dis-nous quel est ton antivirus pour que nous puissions contacter cette entreprise et nous assurer que ce problème est résolu à l’avenir.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryComment, "Quel antivirus utilises-tu ?");
            _localization.Add(LocalizationKeys.installer_version_is_outdated_title, "Programme d'installation obsolète détecté");
            _localization.Add(LocalizationKeys.installer_version_is_outdated, "Nous sommes navrés, mais ton programme d'installation est obsolète. Prends un instant pour en télécharger un nouveau.");
            _localization.Add(LocalizationKeys.download, "Télécharger");
            _localization.Add(LocalizationKeys.no_internet_connection_title, "Pas de connexion Internet");
            _localization.Add(LocalizationKeys.no_internet_connection, "Vérifie ta connexion Internet puis réessaie");
            _localization.Add(LocalizationKeys.something_went_wrong_title, "Un problème est survenu");
            _localization.Add(LocalizationKeys.something_went_wrong, "Échec de la connexion au serveur. Réessaie. Si le problème persiste, va sur notre page d’Assistance, envoie un ticket et joins le code d’erreur ci - dessous.");
            _localization.Add(LocalizationKeys.error_code, "Code d’erreur :");
            _localization.Add(LocalizationKeys.installation_raid, "Installation de Raid: Shadow Legends");
            _localization.Add(LocalizationKeys.cancel, "Annuler");
            _localization.Add(LocalizationKeys.advanced_options, "Options avancées");
            _localization.Add(LocalizationKeys.already_mobile_text, "Tu jours déjà sur mobile ?");
            // Each key may appear only once in this constructor, because a second Add of the same
            // key throws.
            _localization.Add(LocalizationKeys.follow_this_steps, "Suis ces étapes :");
        }
    }
}
