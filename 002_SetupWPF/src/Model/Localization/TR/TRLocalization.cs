/*
 * Provides the Turkish wording for the installer's screens as a Dictionary from LocalizationKeys
 * strings to display text. The static constructor fills the table once, when the class is first
 * used, and GetLocalization returns that same instance on every call. It follows the pattern of
 * the German, Spanish and French tables, except that the class itself is not marked static.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.TR
{
    /// <summary>
    /// Declared as a plain class rather than a static one, so new TRLocalization() compiles and
    /// yields an object with no instance members. All useful access goes through the static
    /// GetLocalization, as with the other tables.
    /// </summary>
    public class TRLocalization
    {
        /// <summary>
        /// One table shared by every caller and every instance of the class. Readonly stops the
        /// reference from being replaced after the static constructor, but not the entries from
        /// being changed.
        /// </summary>
        private static readonly Dictionary<string, string> _localization;

        /// <summary>
        /// Returns the stored dictionary itself, so an edit made through one caller's reference is
        /// seen by all. Lookups are ordinal and case-sensitive, and the indexer throws
        /// KeyNotFoundException for an absent key.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            return _localization;
        }

        /// <summary>
        /// Runs once, before the first static member access or the first instance is created,
        /// whichever comes first. A duplicate or null key in any Add throws, and the class then
        /// reports TypeInitializationException on every later use.
        /// </summary>
        static TRLocalization()
        {
            _localization = new Dictionary<string, string>();

            _localization.Add(LocalizationKeys.installation_location, "Yükleme Konumu:");
            _localization.Add(LocalizationKeys.select_destination_path, "Konum seç");
            _localization.Add(LocalizationKeys.select, "Seç");
            _localization.Add(LocalizationKeys.change, "Değiştir");
            _localization.Add(LocalizationKeys.continue_key, "Devam Et");
            _localization.Add(LocalizationKeys.add_desktop_shortcut, "Masaüstü Kısayolu Ekle");
            _localization.Add(LocalizationKeys.add_start_menu_shortcut, "Başlat Menüsüne Kısayol Ekle");
            _localization.Add(LocalizationKeys.run_on_start, "Bilgisayar açıldığında Braredex Play'i çalıştır");
            _localization.Add(LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "Hizmet Şartları ve Gizlilik Politikası'nı okudum ve kabul ettim");
            _localization.Add(LocalizationKeys.installing, "Yükleniyor");
            _localization.Add(LocalizationKeys.downloading_files, "Dosyalar indiriliyor");
            _localization.Add(LocalizationKeys.deleting_temporary_files, "Geçici dosyalar siliniyor");
            _localization.Add(LocalizationKeys.unpacking_files, "Dosyalar açılıyor");
            _localization.Add(LocalizationKeys.installation_complete, "Yükleme tamamlandı");
            _localization.Add(LocalizationKeys.play, "Oyna");
            _localization.Add(LocalizationKeys.installation_failed, "Kurulum Kesildi");
            _localization.Add(LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Braredex Play'i silmek istediğinizden emin misiniz?");
            _localization.Add(LocalizationKeys.delete_yes, "Evet");
            _localization.Add(LocalizationKeys.delete_no, "Hayır");
            _localization.Add(LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "Bunu duyduğumuza üzüldük! Neden Braredex Play'i siliyorsunuz ve geliştirmek için neyi değiştirebiliriz?");
            _localization.Add(LocalizationKeys.technical_issues, "Teknik sorunlar");
            _localization.Add(LocalizationKeys.game_are_disappointing, "Oyunlar hayal kırıklığı");
            _localization.Add(LocalizationKeys.difficult_to_use, "Kullanımı zor");
            _localization.Add(LocalizationKeys.other_reasons, "Diğer sebepler");
            _localization.Add(LocalizationKeys.comment, "");
            _localization.Add(LocalizationKeys.submit, "Gönder");
            _localization.Add(LocalizationKeys.deleting_braredex_play, "Braredex Play’i Sil");
            _localization.Add(LocalizationKeys.cancel_installation, "Yükleme iptal edilsin mi?");
            _localization.Add(LocalizationKeys.cancel_yes, "Evet");
            _localization.Add(LocalizationKeys.cancel_no, "Hayır");
            _localization.Add(LocalizationKeys.try_again, "Yeniden Dene");
            _localization.Add(LocalizationKeys.accept, "Kabul Et");
            _localization.Add(LocalizationKeys.decline, "Geri");
            _localization.Add(LocalizationKeys.installation_braredex_play, "Braredex Play’i Yükleyin");
            // The placeholder comes before the unit: formatting with 300 gives '300 MB kadar yer
            // açın'. No other braces appear in the value, so composite formatting does not throw
            // FormatException.
            _localization.Add(LocalizationKeys.not_enough_disk_space, "Seçilen yerde yeterli disk alanı bulunmuyor. {0} MB kadar yer açın veya başka bir hedef yeri seçin.");
            _localization.Add(LocalizationKeys.permissions_denied, "Braredex Play bu klasöre kurulamaz. Lütfen başka bir yer seçip tekrar deneyin.");
            _localization.Add(LocalizationKeys.new_folder, "Yeni Klasör");
            _localization.Add(LocalizationKeys.folder_already_exists, "Klasör oluşturulamadı: Aynı isimle başka bir klasör var. Lütfen başka bir isim seçip tekrar deneyin.");
            _localization.Add(LocalizationKeys.new_version_available, "Uygulamanızın mevcut versiyonu şu an kurmaya çalıştığınızdan daha yeni.");
            // Each size string takes one argument in the unit written in its text, GB or MB.
            // Formatting discSpaceAvailable with 12 yields '12 GB Mevcut'.
            _localization.Add(LocalizationKeys.discSpaceRequired, "Gerekli Alan: {0} GB");
            _localization.Add(LocalizationKeys.discSpaceRequiredMb, "Gerekli Alan: {0} MB");
            _localization.Add(LocalizationKeys.discSpaceAvailable, "{0} GB Mevcut");
            _localization.Add(LocalizationKeys.newer_version_installed, "Uygulamanızın mevcut versiyonu şu an kurmaya çalıştığınızdan daha yeni.");
            _localization.Add(LocalizationKeys.same_version_installed, "Bu uygulama daha önce bilgisayarınıza kuruldu");
            _localization.Add(LocalizationKeys.uninstallApp, "Braredex Play’i Kaldır");
            _localization.Add(LocalizationKeys.keepContent, "Tüm verileri sakla (yeniden kurulum için)");
            _localization.Add(LocalizationKeys.keepContentTwoLines, "Tüm verileri sakla (yeniden kurulum için)");
            _localization.Add(LocalizationKeys.deleteAll, "Tüm oyunları silin ve verileri temizleyin");
            _localization.Add(LocalizationKeys.uninstall, "Kaldır");
            _localization.Add(LocalizationKeys.launch, "Çalıştır");
            _localization.Add(LocalizationKeys.update, "Güncelle");
            // The typographic quotes around Güncelle are ordinary characters in the literal and
            // need no escape, unlike straight double quotes.
            _localization.Add(LocalizationKeys.convert_and_launch_message, "Braredex Play’in bir sürümü zaten PC’nizde yüklü. Braredex Play’in tam özellikli sürümüne geçmek için “Güncelle”yi tıklayın.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryTitle, "Antivirüsünüz yanlışlıkla bizi engelliyor olabilir. Lütfen açın ve Braredex Play için bir istisna yapın ya da sadece bir dakikalığına devre dışı bırakın. Ardından tekrar deneyin!");
            _localization.Add(LocalizationKeys.antivirusQuestionaryDescription, "Virüsten koruma yazılımınızı bize bildirin, böylece şirkete ulaşabilir ve bu sorunun ileride çözümünün sağlandığından emin olabiliriz.");
            _localization.Add(LocalizationKeys.antivirusQuestionaryComment, "Hangi antivirüsü kullanıyorsunuz?");
            _localization.Add(LocalizationKeys.installer_version_is_outdated_title, "Eski Yükleyici Saptandı");
            _localization.Add(LocalizationKeys.installer_version_is_outdated, "Üzgünüz ama bu yükleyici güncel değil. Lütfen yeni bir tane indirmek için bir dakikanızı ayırın.");
            _localization.Add(LocalizationKeys.download, "İndir");
            _localization.Add(LocalizationKeys.no_internet_connection_title, "İnternet Bağlantısı Yok");
            _localization.Add(LocalizationKeys.no_internet_connection, "Lütfen internet bağlantınızı kontrol edip tekrar deneyin");
            _localization.Add(LocalizationKeys.something_went_wrong_title, "Bir şeyler yanlış gitti");
            _localization.Add(LocalizationKeys.something_went_wrong, "Sunucuya bağlanılamadı. Lütfen yeniden deneyin. Eğer sorun devam ederse lütfen Destek sayfamıza gidip aşağıdaki hata kodunu ekleyerek destek isteği oluşturun.");
            _localization.Add(LocalizationKeys.error_code, "Hata kodu:");
            _localization.Add(LocalizationKeys.installation_raid, "Raid: Shadow Legends Kuruluyor");
            _localization.Add(LocalizationKeys.cancel, "İptal");
            _localization.Add(LocalizationKeys.advanced_options, "Gelişmiş Seçenekler");
            _localization.Add(LocalizationKeys.already_mobile_text, "Zaten bir mobil oyuncusu musunuz?");
            // Insertion order is irrelevant to lookups; the only rule the constructor enforces is
            // that no key is added twice.
            _localization.Add(LocalizationKeys.follow_this_steps, "Şu adımları takip edin:");
        }
    }
}
