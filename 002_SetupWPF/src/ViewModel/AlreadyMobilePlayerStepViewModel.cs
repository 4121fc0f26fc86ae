using System.Collections.Generic;
using System.Linq;
using SetupWPF.Model.Games;
using SetupWPF.Model.Localization;

namespace SetupWPF.ViewModel
{
    /// <summary>
    /// "Already a mobile player?" page: a slide show of the theme's slider texts with the same
    /// install button and disk-space checks as the install page it is opened from.
    /// </summary>
    public class AlreadyMobilePlayerStepViewModel : GameThemeInstallStepViewModel
    {
        private string _followStepsText;
        private List<string> _slides;
        private List<bool> _slidesSwitch;

        public string FollowStepsText
        {
            get => _followStepsText;
            set => SetProperty(ref _followStepsText, value);
        }

        public List<string> Slides
        {
            get => _slides;
            set => SetProperty(ref _slides, value);
        }

        /// <summary>
        /// One entry per slide for the indicator; true marks the slide shown.
        /// </summary>
        public List<bool> SlidesSwitch
        {
            get => _slidesSwitch;
            set => SetProperty(ref _slidesSwitch, value);
        }

        public AlreadyMobilePlayerStepViewModel(PageContext context) : base(context)
        {
            var strings = GameThemeManager.Current.Strings;

            TitleText = Localizer.Localize(LocalizationKeys.already_mobile_text);
            FollowStepsText = Localizer.Localize(LocalizationKeys.follow_this_steps);
            // Themes may fill fewer than five slides.
            Slides = new[] { strings.SliderText1, strings.SliderText2, strings.SliderText3, strings.SliderText4, strings.SliderText5 }
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            SlideChanged(0);
        }

        /// <summary>
        /// Called by the page when a slide animation has finished.
        /// </summary>
        public void SlideChanged(int index)
        {
            SlidesSwitch = Slides.Select((_, i) => i == index).ToList();
        }
    }
}
