/*
 * Slide show page whose previous and next buttons shift the SlideShow element's left margin by one
 * slide width in a 400 ms eased animation, one animation at a time. The current index is kept here
 * and passed to the view model's SlideChanged callback, captured in Build, when each animation
 * finishes. The page has no entry animation and shows as soon as it loads.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Logging;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    public partial class AlreadyMobileStepPortrait : BasePage
    {
        /// <summary>
        /// Pixels moved per step: from a margin of 0, the first next goes to -345 and the second to
        /// -690.
        /// </summary>
        private const int ItemSize = 345;

        /// <summary>
        /// True while a slide animation runs, so further clicks are ignored and each new animation
        /// starts from a settled margin.
        /// </summary>
        private bool _lockAnimations;
        private int _slideIndex;
        private Action<int> _slidesChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlreadyMobileStepPortrait"/> class.
        /// </summary>
        public AlreadyMobileStepPortrait()
        {
            AnimationSeconds = .3f;
            PageLoadAnimation = PageAnimationType.None;

            InitializeComponent();
        }

        public override void Initialize()
        {
        }

        public override BindableBase Build(PageContext pageContext)
        {
            var model = new AlreadyMobilePlayerStepViewModel(pageContext);
            _slidesChanged = model.SlideChanged;
            return model;
        }

        public void AnimateNextSlide(object sender, EventArgs args)
        {
            if (_lockAnimations || _slideIndex == SlidesSwitch.Items.Count - 1)
            {
                return;
            }

            PlayAnimation(true);
            _lockAnimations = true;
            // The index changes when the animation starts, but the view model hears of it only in
            // SbOnCompleted.
            _slideIndex++;
        }

        public void AnimatePreviousSlide(object sender, EventArgs args)
        {
            if (_lockAnimations ||_slideIndex == 0)
            {
                return;
            }

            PlayAnimation(false);
            _lockAnimations = true;
            _slideIndex--;
        }

        private void PlayAnimation(bool forward)
        {
            var sb = new Storyboard();

            var myThicknessAnimation = new ThicknessAnimation
            {
                BeginTime = TimeSpan.FromSeconds(0)
            };

            myThicknessAnimation.SetValue(Storyboard.TargetNameProperty, "SlideShow");
            Storyboard.SetTargetProperty(myThicknessAnimation, new PropertyPath(MarginProperty));
            myThicknessAnimation.From = new Thickness((SlideShow.Margin.Left),
                0,
                0,
                0);

            // Going forward moves the content left to bring the next slide in; going back moves it
            // right.
            var slide = forward ? -ItemSize : ItemSize;
            myThicknessAnimation.To = new Thickness((SlideShow.Margin.Left + slide),
                0,
                0,
                0);


            myThicknessAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(400));
            myThicknessAnimation.EasingFunction = new CubicEase();
            myThicknessAnimation.Completed += SbOnCompleted;
            sb.Children.Add(myThicknessAnimation);
            sb.Begin(SlideShow);
        }

        /// <summary>
        /// Frees the lock and reports the index; Build must have run first, since only Build
        /// assigns _slidesChanged.
        /// </summary>
        private void SbOnCompleted(object sender, EventArgs e)
        {
            _lockAnimations = false;
            _slidesChanged.Invoke(_slideIndex);
        }
    }
}
