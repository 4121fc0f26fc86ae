/*
 * Install page with no entry animation, so it becomes visible as soon as it loads, bound to a
 * GameThemeInstallStepViewModel built from the page context; its InstallNow, InstallTo and
 * NotEnoughSpace grids have no code here.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Logging;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for GameThemeInstallStepPortrait.xaml
    /// </summary>
    public partial class GameThemeInstallStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameThemeInstallStepPortrait"/> class.
        /// </summary>
        public GameThemeInstallStepPortrait()
        {
            AnimationSeconds = .3f;
            // The 0.3 s above still times AnimateOut, because PageUnloadAnimation keeps its
            // SlideAndFadeOutToLeft default.
            PageLoadAnimation = Animation.PageAnimationType.None;

            InitializeComponent();
        }

        public override void Initialize()
        {
        }

        public override BindableBase Build(PageContext pageContext)
        {
           return new GameThemeInstallStepViewModel(pageContext);
        }
    }
}
