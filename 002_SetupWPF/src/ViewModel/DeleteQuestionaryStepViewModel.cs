/*
 * Backs the survey page reached from the confirmation page when content is not kept. Four reason
 * flags and a comment text are bound to properties, and the submit command sends them as an
 * uninstall event before moving on to the deletion page. The network sends run on a thread-pool
 * task, so navigation does not wait for them. The comment box starts with a localized placeholder
 * that TextBoxFocused clears.
 */
namespace SetupWPF.ViewModel
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Analytics;
    using Analytics.Mappers;
    using Base.Bindable;
    using Base.Command;
    using Base.Extensions;
    using Base.LoC;
    using Model.Localization;
    using Model.Payloads;
    using Navigation;

    public class DeleteQuestionaryStepViewModel : BindableBase
    {
        private readonly PageContext _context;

        private string _titleText;
        private string _dontLikeText;
        private string _tiredOfPlayingText;
        private string _returnMoneyText;
        private string _anotherReasonText;
        private string _commentText;
        private string _submitText;

        /// <summary>
        /// All four flags start false, are toggled by the view, and are read once at submit.
        /// </summary>
        private bool _dontLikeSelected;
        private bool _tiredOfPlaySelected;
        private bool _returnMoneySelected;
        private bool _anotherReasonSelected;

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string DontLikeText
        {
            get => _dontLikeText;
            set => SetProperty(ref _dontLikeText, value);
        }

        public string TiredOfPlayingText
        {
            get => _tiredOfPlayingText;
            set => SetProperty(ref _tiredOfPlayingText, value);
        }

        public string ReturnMoneyText
        {
            get => _returnMoneyText;
            set => SetProperty(ref _returnMoneyText, value);
        }

        public string AnotherReasonText
        {
            get => _anotherReasonText;
            set => SetProperty(ref _anotherReasonText, value);
        }

        public string CommentText
        {
            get => _commentText;
            set => SetProperty(ref _commentText, value);
        }

        public string SubmitText
        {
            get => _submitText;
            set => SetProperty(ref _submitText, value);
        }

        public bool DontLikeSelected
        {
            get => _dontLikeSelected;
            set => SetProperty(ref _dontLikeSelected, value);
        }

        public bool TiredOfPlaySelected
        {
            get => _tiredOfPlaySelected;
            set => SetProperty(ref _tiredOfPlaySelected, value);
        }

        public bool ReturnMoneySelected
        {
            get => _returnMoneySelected;
            set => SetProperty(ref _returnMoneySelected, value);
        }

        public bool AnotherReasonSelected
        {
            get => _anotherReasonSelected;
            set => SetProperty(ref _anotherReasonSelected, value);
        }

        public Command OnSubmitClick { get; private set; }

        public DeleteQuestionaryStepViewModel(PageContext context)
        {
            _context = context;
            OnSubmitClick = new Command(SubmitClick);

            TitleText = Localizer.Localize(LocalizationKeys.we_are_sad_to_hear_that_you_are_going_delete_application);
            // Each label property is paired with a key of different wording; for example,
            // DontLikeText shows the technical-issues text and ReturnMoneyText the
            // difficult-to-use text. The flag sent for each answer follows the property, not the
            // label wording.
            DontLikeText = Localizer.Localize(LocalizationKeys.technical_issues);
            TiredOfPlayingText = Localizer.Localize(LocalizationKeys.game_are_disappointing);
            ReturnMoneyText = Localizer.Localize(LocalizationKeys.difficult_to_use);
            AnotherReasonText = Localizer.Localize(LocalizationKeys.other_reasons);
            CommentText = Localizer.Localize(LocalizationKeys.comment);
            SubmitText = Localizer.Localize(LocalizationKeys.submit);
        }

        public void SubmitClick()
        {
            // SendEvent returns right after queuing its task, so the deletion page opens without
            // waiting for the sends.
            SendEvent();
            App.Get<NavigationManager>().Show(Step.DeleteProcess, _context);
        }

        /// <summary>
        /// Clears the comment only while it still contains the localized placeholder. Text the user
        /// has typed without that placeholder is kept when the box is focused again.
        /// </summary>
        public void TextBoxFocused()
        {
            if (CommentText.Contains(Localizer.Localize(LocalizationKeys.comment)))
            {
                CommentText = string.Empty;
            }
        }

        private void SendEvent()
        {
            try
            {
                // Null when the payload, the UUID list or its first entry is missing.
                var analyticsUuid = Payload.Data?.GoogleAnalyticsUUID?.FirstOrDefault();
                // Flag values are captured at click time. If the comment was never edited, the
                // placeholder text itself is what gets escaped and sent.
                var data = new
                {
                    prop6 = analyticsUuid,
                    Prop7 = DontLikeSelected,
                    Prop8 = TiredOfPlaySelected,
                    Propr9 = ReturnMoneySelected,
                    Prop10 = AnotherReasonSelected,
                    prop24 = Uri.EscapeDataString(CommentText)
                };

                // Serialized before the task starts, so the task sends the click-time values even
                // if the bound properties change afterwards.
                var dataJson = data.ToJson();

                // Inside the task the collector event goes first, then an installer log marked
                // CleanData.
                Task.Run(() =>
                {
                    App.Get<CollectorApi>().Send(EventName.UninstallApplication, dataJson);
                    var installerLogDto = InstallerLogDto.CreateDefault()
                        .With(x => x.Type = LogType.AppUninstall)
                        .With(x => x.UninstallType = UninstallType.CleanData)
                        .With(x => x.Marketing = Payload.Data?.TrafficSource?.ToMarketingDataDto());

                    App.Get<InstallerLogsApi>().Send(installerLogDto);
                });
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
