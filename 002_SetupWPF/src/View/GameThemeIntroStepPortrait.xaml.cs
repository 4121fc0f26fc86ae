/*
 * Page for the game-theme intro step that shows no load animation and supplies a view model built
 * from the page context.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    public partial class GameThemeIntroStepPortrait : BasePage
    {
        public GameThemeIntroStepPortrait()
        {
            // AnimationSeconds is not set here, so it keeps the value inherited from BasePage.
            PageLoadAnimation = PageAnimationType.None;
            InitializeComponent();
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new GameThemeIntroStepViewModel(pageContext);
        }
    }
}
