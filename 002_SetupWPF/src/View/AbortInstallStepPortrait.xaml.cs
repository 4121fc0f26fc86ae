/*
 * Page that slides up from the bottom in a quarter second and binds to a new
 * AbortInstallStepViewModel, which ignores the page context; its button goes back through the base
 * GoBack on mouse down.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for AbortInstallStepPortrait.xaml
    /// </summary>
    public partial class AbortInstallStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbortInstallStepPortrait"/> class.
        /// </summary>
        public AbortInstallStepPortrait()
        {
            // These are set before Loaded, where BasePage reads them to run the entry animation.
            AnimationSeconds = .25f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;

            InitializeComponent();
        }

        public override void Initialize()
        {
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new AbortInstallStepViewModel();
        }
       
    }
}
