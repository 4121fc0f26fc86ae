/*
 * Supplies the Spanish wording for the installer's screens as a string-to-string Dictionary keyed
 * by LocalizationKeys values. The static constructor builds and fills the table once, on first
 * touch of the class, and GetLocalization returns that single shared instance on every call. It
 * follows the same layout as the German, French and Turkish classes, but each of those holds its
 * own separate dictionary. A key missing here is missing only from the Spanish lookups.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.ES
{  
        public static class ESLocalization
        {
            /// <summary>
            /// Static and readonly, so there is one table per application domain and its reference
            /// cannot be replaced after the static constructor. Its entries can still be changed
            /// through the object that GetLocalization exposes.
            /// </summary>
            private static readonly Dictionary<string, string> _localization;

            /// <summary>
            /// Hands back the live dictionary rather than a copy or a read-only view. Callers that
            /// index it with a key absent from this table get KeyNotFoundException, while
            /// TryGetValue returns false instead. Matching is ordinal and case-sensitive under the
            /// default comparer.
            /// </summary>
            public static Dictionary<string, string> GetLocalization()
            {
                return _localization;
            }

            /// <summary>
            /// The runtime guarantees this body runs once, before the class is first used, and
            /// makes other threads touching the class wait until it finishes. A duplicate or null
            /// key in any Add makes it throw. The class then fails with TypeInitializationException
            /// on that access and on every later one.
            /// </summary>
            static ESLocalization()
            {
                _localization = new Dictionary<string, string>();

                _localization.Add(LocalizationKeys.installation_location, "Ubicación de la instalación:");
                _localization.Add(LocalizationKeys.select_destination_path, "Selecciona la ubicación");
                _localization.Add(LocalizationKeys.select, "Seleccionar");
                _localization.Add(LocalizationKeys.change, "Cambiar");
                _localization.Add(LocalizationKeys.continue_key, "Continuar");
                _localization.Add(LocalizationKeys.add_desktop_shortcut, "Añadir acceso directo en el escritorio");
                _localization.Add(LocalizationKeys.add_start_menu_shortcut, "Añadir acceso directo al menú de inicio");
                _localization.Add(LocalizationKeys.run_on_start, "Ejecutar Braredex Play al iniciar el ordenador");
                // The Run element here is markup carried inside the string, not rendered text. The
                // backslash escapes produce the double quotes around its attribute values, and
                // removing one would end the C# literal early so the file no longer compiles.
                _localization.Add(LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "He leído y acepto los <Run Foreground=\"#05b8bb\" MouseClick=\"OnMouseClick\" Text=\"Términos de Servicio y la Política de Privacidad\" />");
                _localization.Add(LocalizationKeys.installing, "Instalando");
                _localization.Add(LocalizationKeys.downloading_files, "Descargando archivos");
                _localization.Add(LocalizationKeys.deleting_temporary_files, "Borrando archivos temporales");
                _localization.Add(LocalizationKeys.unpacking_files, "Desempaquetando archivos");
                _localization.Add(LocalizationKeys.installation_complete, "Instalación completa");
                _localization.Add(LocalizationKeys.play, "Jugar");
                _localization.Add(LocalizationKeys.installation_failed, "Instalación interrumpida");
                _localization.Add(LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "¿Estás seguro de querer eliminar Braredex Play?");
                _localization.Add(LocalizationKeys.delete_yes, "Sí");
                _localization.Add(LocalizationKeys.delete_no, "No");
                _localization.Add(LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "¡Tu decisión nos entristece! ¿Por qué has decidido eliminar Braredex Play y qué podemos cambiar para mejorarlo?");
                _localization.Add(LocalizationKeys.technical_issues, "Problemas técnicos");
                _localization.Add(LocalizationKeys.game_are_disappointing, "Los juegos son decepcionantes");
                _localization.Add(LocalizationKeys.difficult_to_use, "Es difícil de usar");
                _localization.Add(LocalizationKeys.other_reasons, "Otros motivos");
                _localization.Add(LocalizationKeys.comment, "Comentario");
                _localization.Add(LocalizationKeys.submit, "Enviar");
                _localization.Add(LocalizationKeys.deleting_braredex_play, "Borrando Braredex Play");
                _localization.Add(LocalizationKeys.cancel_installation, "¿Cancelar la instalación?");
                _localization.Add(LocalizationKeys.cancel_yes, "Sí");
                _localization.Add(LocalizationKeys.cancel_no, "No");
                _localization.Add(LocalizationKeys.try_again, "Reintentar");
                _localization.Add(LocalizationKeys.accept, "Aceptar");
                _localization.Add(LocalizationKeys.decline, "Atrás");
                _localization.Add(LocalizationKeys.installation_braredex_play, "Instala Braredex Play");
                // {0} receives the megabyte figure, so formatting with 1200 gives 'Libera 1200 MB
                // o selecciona otro destino.' The value contains no other braces, so composite
                // formatting of it does not throw FormatException.
                _localization.Add(LocalizationKeys.not_enough_disk_space, "No hay suficiente espacio de disco en el destino seleccionado. Libera {0} MB o selecciona otro destino.");
                _localization.Add(LocalizationKeys.permissions_denied, "Braredex Play no se puede instalar en esta carpeta. Por favor, elige otra y vuelve a intentarlo.");
                _localization.Add(LocalizationKeys.new_folder, "Nueva carpeta");
                _localization.Add(LocalizationKeys.folder_already_exists, "Error al crear carpeta: ya existe una carpeta con el mismo nombre. Por favor, elige otro nombre y vuelve a intentarlo.");
                _localization.Add(LocalizationKeys.new_version_available, "Tu versión actual de la aplicación es más reciente que la que estás intentando instalar ahora.");
                // These three size strings each carry one {0}. The unit, GB or MB, is written in
                // the text, so the argument has to be in that unit already: 3 formatted into
                // discSpaceRequired reads 'Espacio necesario: 3 GB'.
                _localization.Add(LocalizationKeys.discSpaceAvailable, "{0} GB disponibles");
                _localization.Add(LocalizationKeys.discSpaceRequired, "Espacio necesario: {0} GB");
                _localization.Add(LocalizationKeys.discSpaceRequiredMb, "Espacio necesario: {0} MB");
                // Close to, but not the same as, the new_version_available text above. Each key
                // has its own value, so a wording change to one is not carried over to the other.
                _localization.Add(LocalizationKeys.newer_version_installed, "Tu versión actual de la aplicación es más reciente que la que estás intentando instalar.");
                _localization.Add(LocalizationKeys.same_version_installed, "Esta aplicación ya está instalada en tu ordenador");
                _localization.Add(LocalizationKeys.uninstallApp, "Desinstalar Braredex Play");
                _localization.Add(LocalizationKeys.keepContent, "Conservar todos los datos (para reinstalar)");
                _localization.Add(LocalizationKeys.keepContentTwoLines, "Conservar todos los datos (para reinstalar)");
                _localization.Add(LocalizationKeys.deleteAll, "Eliminar todos los juegos y borrar los datos");
                _localization.Add(LocalizationKeys.uninstall, "Desinstalar");
                _localization.Add(LocalizationKeys.launch, "Lanzar");
                _localization.Add(LocalizationKeys.update, "Actualizar");
                // The straight quotes around Actualizar are backslash escapes so they stay inside
                // the string literal. The resulting text contains ordinary double-quote
                // characters.
                _localization.Add(LocalizationKeys.convert_and_launch_message, "Ya tienes una versión del Iniciador de Braredex Play instalada en tu PC. Dale a \"Actualizar\" para actualizarlo a una versión con todas las funciones de Braredex Play.");
                _localization.Add(LocalizationKeys.antivirusQuestionaryTitle, "Es posible que tu antivirus nos esté bloqueando por error. Por favor, ábrelo y aplica una excepción para Braredex Play o desactívalo un momento. ¡Luego, vuelve a intentarlo!");
                _localization.Add(LocalizationKeys.antivirusQuestionaryDescription, "Indícanos qué antivirus usas para que podamos contactar con su desarrollador a fin de garantizar que este problema no se repita de cara al futuro.");
                _localization.Add(LocalizationKeys.antivirusQuestionaryComment, "¿Qué antivirus usas?");
                _localization.Add(LocalizationKeys.installer_version_is_outdated_title, "Instalador antiguo detectado");
                _localization.Add(LocalizationKeys.installer_version_is_outdated, "Lo sentimos, pero este instalador ha quedado desfasado. Por favor, descarga el instalador nuevo.");
                _localization.Add(LocalizationKeys.download, "Descargar");
                _localization.Add(LocalizationKeys.no_internet_connection_title, "No hay conexión a internet");
                _localization.Add(LocalizationKeys.no_internet_connection, "Comprueba la conexión a internet y vuelve a intentarlo");
                _localization.Add(LocalizationKeys.something_went_wrong_title, "Algo ha salido mal");
                _localization.Add(LocalizationKeys.something_went_wrong, "No se ha podido conectar con el servidor. Por favor, vuelve a intentarlo. Si el problema persiste, ve a nuestra página de Soporte y envía un ticket con el siguiente código de error.");
                _localization.Add(LocalizationKeys.error_code, "Código de error:");
                _localization.Add(LocalizationKeys.installation_raid, "Instalando Raid: Shadow Legends");
                _localization.Add(LocalizationKeys.cancel, "Cancelar");
                _localization.Add(LocalizationKeys.advanced_options, "Opciones avanzadas");
                _localization.Add(LocalizationKeys.already_mobile_text, "¿Ya juegas en el móvil?");
                // The order of these Add calls does not matter to lookups, but adding any key a
                // second time would throw inside this constructor.
                _localization.Add(LocalizationKeys.follow_this_steps, "Sigue estos pasos:");
            }
        }
    }
