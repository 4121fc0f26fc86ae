/*
 * Progress page shown when the payload asks for a video during install. It keeps every BasePage
 * default and binds to an InstallWithVideoStepViewModel built from the page context.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    public partial class GameThemeVideoProgressStepPortrait : BasePage
    {
        public GameThemeVideoProgressStepPortrait()
        {
            InitializeComponent();
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new InstallWithVideoStepViewModel(pageContext);
        }
    }
}
