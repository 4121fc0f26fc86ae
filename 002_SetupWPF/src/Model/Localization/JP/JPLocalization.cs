/*
 * Supplies the Japanese text for the same LocalizationKeys members as the other language tables.
 * It keeps them in one dictionary that the type initializer creates and GetLocalization returns as
 * is. Unlike the Ukrainian and Russian tables, the terms-of-service value here is a plain sentence
 * with no embedded <Run .../> markup, so a consumer looking for markup finds none in this
 * language. The keepContentTwoLines value carries an explicit \n where keepContent has none. Among
 * these four tables it is the only one where those two keys hold different text.
 */
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.JP
{
    /// <summary>
    /// The class is static, so its one dictionary exists once per application domain. The runtime
    /// creates it on first access to any member. An exception during that creation, such as a
    /// duplicate key, leaves the class unusable: that access and every later one throws
    /// TypeInitializationException.
    /// </summary>
    public static class JPLocalization
    {
        /// <summary>
        /// Add is called once per pair in source order. A second entry with an equal key string
        /// throws ArgumentException, which aborts type initialization instead of replacing the
        /// first value. Equal values under different keys are allowed: new_version_available and
        /// newer_version_installed hold the same sentence here. The templates put no space before
        /// the unit, so string.Format on discSpaceRequired with 3 gives "必要な空き容量：3GB", while
        /// not_enough_disk_space with 500 inserts "500MB" mid-sentence. The readonly modifier
        /// protects only the field reference, not the entries.
        /// </summary>
        private static readonly Dictionary<string, string> _localization = new Dictionary<string, string>()
        {
            {
                LocalizationKeys.installation_location, "インストール先："
            },
            {
                LocalizationKeys.select_destination_path, "インストール先の選択"
            },
            {
                LocalizationKeys.select, "決定"
            },
            {
                LocalizationKeys.change, "変更"
            },
            {
                LocalizationKeys.continue_key, "続ける"
            },
            {
                LocalizationKeys.add_desktop_shortcut, "デスクトップにショートカットを作成する"
            },
            {
                LocalizationKeys.add_start_menu_shortcut, "スタートメニューにショートカットを作成する"
            },
            {
                LocalizationKeys.run_on_start, "コンピューターを起動時に「Braredex Play」を実行する"
            },
            {
                LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "利用規約とプライバシーポリシーを読み、内容に同意します"
            },
            {
                LocalizationKeys.installing, "インストール中…"
            },
            {
                LocalizationKeys.downloading_files, "ファイルをダウンロード中…"
            },
            {
                LocalizationKeys.deleting_temporary_files, "一時ファイルを削除中…"
            },
            {
                LocalizationKeys.unpacking_files, "ファイルを解凍中…"
            },
            {
                LocalizationKeys.installation_complete, "インストール完了"
            },
            {
                LocalizationKeys.play, "プレイ"
            },
            {
                LocalizationKeys.installation_failed, "インストールが中断されました"
            },
            {
                LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "「Braredex Play」を削除しますか？"
            },
            {
                LocalizationKeys.delete_yes, "はい"
            },
            {
                LocalizationKeys.delete_no, "いいえ"
            },
            {
                LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "「Braredex Play」を削除する理由や改善点を教えていただけますか？"
            },
            {
                LocalizationKeys.technical_issues, "技術的な問題"
            },
            {
                LocalizationKeys.game_are_disappointing, "ゲームが面白くなかった"
            },
            {
                LocalizationKeys.difficult_to_use, "使い方が難しい"
            },
            {
                LocalizationKeys.other_reasons, "その他"
            },
            {
                LocalizationKeys.comment, ""
            },
            {
                LocalizationKeys.submit, "送信"
            },
            {
                LocalizationKeys.deleting_braredex_play, "「Braredex Play」を削除中…"
            },
            {
                LocalizationKeys.cancel_installation, "インストールをキャンセルしますか？"
            },
            {
                LocalizationKeys.cancel_yes, "はい"
            },
            {
                LocalizationKeys.cancel_no, "いいえ"
            },
            {
                LocalizationKeys.try_again, "もう一度試す"
            },
            {
                LocalizationKeys.accept, "同意する"
            },
            {
                LocalizationKeys.decline, "戻る"
            },
            {
                LocalizationKeys.installation_braredex_play, "「Braredex Play」のインストール"
            },
            {
                LocalizationKeys.not_enough_disk_space, "指定先のディスク容量が不足しています。{0}MB以上を確保するか、他のインストール先を指定してください。"
            },
            {
                LocalizationKeys.permissions_denied, "このフォルダーにはインストールできません。別のインストール先を指定してから、もう一度お試しください。"
            },
            {
                LocalizationKeys.new_folder, "新規フォルダー"
            },
            {
                LocalizationKeys.folder_already_exists, "フォルダーを作成できません。同じ名前のフォルダーが存在します。別の名前を指定してから、もう一度お試しください。"
            },
            {
                LocalizationKeys.new_version_available, "より新しいバージョンがインストール済みです。"
            },
            {
                LocalizationKeys.discSpaceRequired, "必要な空き容量：{0}GB"
            },
            {
                LocalizationKeys.discSpaceRequiredMb, "必要な空き容量：{0}MB"
            },
            {
                LocalizationKeys.discSpaceAvailable, "現在の空き容量 {0}GB"
            },
            {
                LocalizationKeys.newer_version_installed, "より新しいバージョンがインストール済みです。"
            },
            {
                LocalizationKeys.same_version_installed, "このアプリは、すでにインストールされています"
            },
            // Uninstall part
            {
                LocalizationKeys.uninstallApp, "「Braredex Play」のアンインストール"
            },
            {
                LocalizationKeys.keepContent, "すべてのデータを残す（再インストールする場合）"
            },
            {
                LocalizationKeys.keepContentTwoLines, "すべてのデータを残す\n（再インストールする場合）"
            },
            {
                LocalizationKeys.deleteAll, "ゲームを含むすべてのデータを削除"
            },
            {
                LocalizationKeys.uninstall, "アンインストール"
            },
            
            // Installation has been completed
            {
                LocalizationKeys.launch, "起動"
            },
            {
                LocalizationKeys.update, "今すぐアップデート"
            },
            {
                LocalizationKeys.convert_and_launch_message, "一部機能が制限された「Braredex Play ランチャー」がインストールされています。「アップデート」をクリックで、完全版にアップグレードしましょう。"
            },
            // Antivirus blocking
            {
                LocalizationKeys.antivirusQuestionaryTitle, "セキュリティーソフトによりブロックされた可能性があります。設定で「Braredex Play」の実行を許可するか、一時的に保護機能を無効にしてから、もう一度お試しください！"
            },
            {
                LocalizationKeys.antivirusQuestionaryDescription, "ご利用のセキュリティーソフトをご連絡いただければ、弊社から直接開発元に連絡し、今後の改善につなげさせていただきます。"
            },
            {
                LocalizationKeys.antivirusQuestionaryComment, "ご利用のセキュリティーソフトを教えてください。"
            },
            // Outdated Installer
            {
                LocalizationKeys.installer_version_is_outdated_title, "旧バージョンのインストーラーを検出しました"
            },
            {
                LocalizationKeys.installer_version_is_outdated, "インストーラーの有効期限が切れています。最新版をダウンロードしてください。"
            },
            {
                LocalizationKeys.download, "ダウンロード"
            },


            // Internet connection errors
            {
                LocalizationKeys.no_internet_connection_title, "インターネット接続がありません"
            },
            {
                LocalizationKeys.no_internet_connection, "接続をご確認いただき、もう一度お試しください"
            },
            {
                LocalizationKeys.something_went_wrong_title, "エラーが発生しました"
            },
            {
                LocalizationKeys.something_went_wrong, "サーバーに接続できませんでした。もう一度お試しください。改善されない場合、サポートページにアクセスしてサポートチケットを送信し、下記にエラーコードをご入力ください。"
            },

            {
                LocalizationKeys.error_code, "エラーコード："
            },
            {
                LocalizationKeys.installation_raid, "「RAID: Shadow Legends」をインストール中"
            },
            
            // Cancel Installation
            {
                LocalizationKeys.cancel, "キャンセル"
            },
            {
                LocalizationKeys.advanced_options, "詳細オプション"
            },
            {
                LocalizationKeys.already_mobile_text, "すでにモバイル版をプレイしていますか？"

            },
            {
                LocalizationKeys.follow_this_steps, "手順を確認しましょう："
            }
        };
        
        /// <summary>
        /// Returns the shared dictionary itself. A lookup through the indexer for a key missing
        /// from this table throws KeyNotFoundException, and TryGetValue reports false instead.
        /// Writes made through the result, such as Add, Remove or assigning by key, change the
        /// Japanese text for every other caller of this method.
        /// </summary>
        public static Dictionary<string, string> GetLocalization()
        {
            // Each call returns the same reference and builds nothing new, so the cost is a field
            // read. Any earlier change to the dictionary's contents is visible here.
            return _localization;
        }

    }
}
