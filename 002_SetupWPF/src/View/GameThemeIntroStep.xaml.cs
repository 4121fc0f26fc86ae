/*
 * Shows the game theme intro page. It appears without a load animation and, once loaded, starts
 * looped movements on the background and the button and a pulsing fade on the button's shadow.
 */
using System.Windows;
using SetupWPF.View.Animation;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for GameThemeIntroStep.xaml
    /// </summary>
    public partial class GameThemeIntroStep : BasePage
    {
        /// <summary>
        /// Set animation for the page and initiate the XAML 
        /// </summary>
        public GameThemeIntroStep()
        {
            // No slide-in is used, so the looped animations started on load are the only motion.
            PageLoadAnimation = PageAnimationType.None;
            InitializeComponent();
        }

        /// <summary>
        /// Start the looped animations of the background, the button and its shadow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            // The base handler runs first, so BasePage's own load handling happens before the
            // looped animations are added.
            base.OnPageLoaded(sender, e);

            // The background and the button share the first argument of 2 but differ in the
            // second, 6 against 4.
            UiElementAnimation.AddVerticalLoopedMovement(AnimatedPulsedBg, 2, 6);
            UiElementAnimation.AddVerticalLoopedMovement(AnimatedPulsedBtn, 2, 4);            
            UiElementAnimation.AddPulsedFade(AnimatedPulsedBtnShadow, 2, 0.6);
        }
    }
}
