/*
 * Supplies the Korean text for the same LocalizationKeys members as the other language tables, as
 * one dictionary built by the type initializer and returned unchanged by GetLocalization. The
 * using System directive lets the declarations spell the types as String. That is the same type as
 * string, so this table's type is identical to Dictionary<string, string> in the sibling tables.
 * The terms-of-service value is plain text without the <Run .../> fragment found in the Ukrainian
 * and Russian entries. keepContentTwoLines repeats keepContent exactly, with no line break.
 */
using System;
using System.Collections.Generic;

namespace SetupWPF.Model.Localization.RU
{
    /// <summary>
    /// A static class with no constructor of its own. Its dictionary is created by the runtime just
    /// before the first member access. If creating it throws, for example because two entries share
    /// a key, that access and every later one fail with TypeInitializationException for the rest of
    /// the application domain's lifetime.
    /// </summary>
    public static class KOLocalization
    {
        /// <summary>
        /// The initializer adds the pairs in source order through Add. A repeated key throws
        /// ArgumentException instead of overwriting, while repeated values, such as the identical
        /// new_version_available and newer_version_installed sentences, are fine. Placeholder
        /// position varies by language: discSpaceAvailable starts with {0}, so string.Format with
        /// 12 gives "12GB 사용 가능", whereas the Ukrainian template puts the number after its label.
        /// Callers must therefore pass the number as an argument rather than concatenate it. The
        /// readonly modifier keeps the reference fixed but not the entries.
        /// </summary>
        private static readonly Dictionary<String, String> _localization = new Dictionary<string, string>()
        {
            {
                LocalizationKeys.installation_location, "설치 위치:"
            },
            {
                LocalizationKeys.select_destination_path, "위치 선택"
            },
            {
                LocalizationKeys.select, "선택하기"
            },
            {
                LocalizationKeys.change, "변경하기"
            },
            {
                LocalizationKeys.continue_key, "계속하기"
            },
            {
                LocalizationKeys.add_desktop_shortcut, "데스크톱 바로가기 추가"
            },
            {
                LocalizationKeys.add_start_menu_shortcut, "시작메뉴 바로가기 추가"
            },
            {
                LocalizationKeys.run_on_start, "컴퓨터 시작 시 Braredex Play 실행"
            },
            {
                LocalizationKeys.have_read_and_accept_the_terms_of_service_and_privacy_policy, "서비스 정책과 개인정보 보호정책을 읽었고 내용에 동의합니다"
            },
            {
                LocalizationKeys.installing, "설치 중"
            },
            {
                LocalizationKeys.downloading_files, "파일 다운로드 중"
            },
            {
                LocalizationKeys.deleting_temporary_files, "임시 파일 제거 중"
            },
            {
                LocalizationKeys.unpacking_files, "파일 압축 해제 중"
            },
            {
                LocalizationKeys.installation_complete, "설치 완료"
            },
            {
                LocalizationKeys.play, "플레이하기"
            },
            {
                LocalizationKeys.installation_failed, "설치 중단됨"
            },
            {
                LocalizationKeys.are_you_sure_you_want_to_delete_braredex_play, "Braredex Play를 삭제하시겠습니까?"
            },
            {
                LocalizationKeys.delete_yes, "네"
            },
            {
                LocalizationKeys.delete_no, "아니오"
            },
            {
                LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application, "Braredex Play를 삭제하시는 이유와 개선 방안을 알려주시겠습니까?"
            },
            {
                LocalizationKeys.technical_issues, "기술적 문제"
            },
            {
                LocalizationKeys.game_are_disappointing, "게임이 실망스러움"
            },
            {
                LocalizationKeys.difficult_to_use, "사용이 어려움"
            },
            {
                LocalizationKeys.other_reasons, "기타 사유"
            },
            {
                LocalizationKeys.comment, ""
            },
            {
                LocalizationKeys.submit, "제출하기"
            },
            {
                LocalizationKeys.deleting_braredex_play, "삭제 중: Braredex Play"
            },
            {
                LocalizationKeys.cancel_installation, "설치를 취소하시겠습니까?"
            },
            {
                LocalizationKeys.cancel_yes, "네"
            },
            {
                LocalizationKeys.cancel_no, "아니오"
            },
            {
                LocalizationKeys.try_again, "다시 시도"
            },
            {
                LocalizationKeys.accept, "수락"
            },
            {
                LocalizationKeys.decline, "뒤로가기"
            },
            {
                LocalizationKeys.installation_braredex_play, "Braredex Play 설치"
            },
            {
                LocalizationKeys.not_enough_disk_space, "지정된 위치의 디스크 공간이 부족합니다. {0}MB의 공간을 확보하거나 다른 위치를 선택하세요."
            },
            {
                LocalizationKeys.permissions_denied, "해당 폴더에 Braredex Play를 설치할 수 없습니다. 다른 폴더를 선택 후 다시 시도해 주세요."
            },
            {
                LocalizationKeys.new_folder, "새 폴더"
            },
            {
                LocalizationKeys.folder_already_exists, "폴더를 생성할 수 없습니다. 같은 이름의 폴더가 이미 있습니다. 다른 이름을 사용 후 다시 시도해 주세요."
            },
            {
                LocalizationKeys.new_version_available, "현재 설치되어 있는 버전이 지금 설치하려는 버전보다 최신 버전입니다."
            },
            {
                LocalizationKeys.discSpaceRequired, "필요 디스크 용량: {0}GB"
            },
            {
                LocalizationKeys.discSpaceRequiredMb, "필요 디스크 용량: {0}MB"
            },
            {
                LocalizationKeys.discSpaceAvailable, "{0}GB 사용 가능"
            },
            {
                LocalizationKeys.newer_version_installed, "현재 설치되어 있는 버전이 지금 설치하려는 버전보다 최신 버전입니다."
            },
            {
                LocalizationKeys.same_version_installed, "앱이 사용자의 컴퓨터에 이미 설치되어 있습니다"
            },
            // Uninstall part
            {
                LocalizationKeys.uninstallApp, "Braredex Play 제거"
            },
            {
                LocalizationKeys.keepContent, "모든 데이터 유지 (재설치 시 사용)"
            },
            {
                LocalizationKeys.keepContentTwoLines, "모든 데이터 유지 (재설치 시 사용)"
            },
            {
                LocalizationKeys.deleteAll, "모든 게임 삭제 및 데이터 제거"
            },
            {
                LocalizationKeys.uninstall, "제거"
            },
            
            // Installation has been completed
            {
                 LocalizationKeys.launch, "실행하기"
            },
            {
                 LocalizationKeys.update, "지금 업데이트"
            },
            {
                LocalizationKeys.convert_and_launch_message, "다른 버전의 Braredex Play 런처가 컴퓨터에 설치되어 있습니다. ‘업데이트’를 클릭하여 모든 기능을 제공하는 Braredex Play 버전으로 업그레이드하세요."
            },
            // Antivirus blocking
            {
                LocalizationKeys.antivirusQuestionaryTitle, "바이러스 백신 프로그램이 차단 중일 수 있습니다. 프로그램을 실행하여 Plarum Play를 예외로 설정하거나, 잠시 동안 비활성화하시기 바랍니다. 이후 다시 시도해주세요."
            },
            {
                LocalizationKeys.antivirusQuestionaryDescription, "사용 중이신 바이러스 백신 프로그램을 알려주시면, 현재 문제가 앞으로는 발생하지 않도록 해당 업체에 문의하겠습니다."
            },
            {
                LocalizationKeys.antivirusQuestionaryComment, "어떤 바이러스 백신 프로그램을 사용 중이신가요?"
            },
            // Outdated Installer
            {
                LocalizationKeys.installer_version_is_outdated_title, "오래된 인스톨러 발견"
            },
            {
                LocalizationKeys.installer_version_is_outdated, "해당 인스톨러는 오래되었습니다. 새로운 버전으로 다운로드받으세요."
            },
            {
                LocalizationKeys.download, "다운로드"
            },


            // Internet connection errors
            {
                LocalizationKeys.no_internet_connection_title, "인터넷 연결 없음"
            },
            {
                LocalizationKeys.no_internet_connection, "인터넷 연결을 확인 후 다시 시도해 주세요"
            },
            {
                LocalizationKeys.something_went_wrong_title, "문제가 발생하였습니다."
            },
            {
                LocalizationKeys.something_went_wrong, "서버 연결에 실패하였습니다. 다시 시도해 주세요. 문제가 지속될 경우, 지원 페이지로 이동하여 아래 에러 코드와 함께 티켓을 제출해주세요."
            },

            {
                LocalizationKeys.error_code, "오류 코드:"
            },
            {
                LocalizationKeys.installation_raid, "레이드: 그림자 전설 설치 중"
            },

            // Cancel Installation
            {
                LocalizationKeys.cancel, "취소"
            },
            {
                LocalizationKeys.advanced_options, "고급 옵션"
            },
            {
                LocalizationKeys.already_mobile_text, "모바일로 플레이 중이신가요?"

            },
            {
                LocalizationKeys.follow_this_steps, "아래 절차를 이용하세요."
            }
        };

        /// <summary>
        /// Gives every caller the same live dictionary rather than a copy. Reading a key not
        /// present here through the indexer throws KeyNotFoundException, whereas TryGetValue
        /// returns false. Any entry a caller adds, removes or reassigns through this result changes
        /// the Korean text seen by all other callers.
        /// </summary>
        public static Dictionary<String, String> GetLocalization()
        {
            // Returns the field unchanged, so repeated calls are reference-equal and allocate
            // nothing. The table is already complete by the time any call reaches this line.
            return _localization;
        }
    }
}
