/*
 * Progress page that keeps every BasePage default, sliding and fading in from the right over 0.8
 * s, and binds to an InprogressStepViewModel built from the page context.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Logging;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    public partial class GameThemeInprogressStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameThemeInprogressStepPortrait"/> class.
        /// </summary>
        public GameThemeInprogressStepPortrait()
        {
            InitializeComponent();
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new InprogressStepViewModel(pageContext);
        }
    }
}
