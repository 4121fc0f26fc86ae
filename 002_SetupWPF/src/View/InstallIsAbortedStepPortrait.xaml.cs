/*
 * Page shown without an entry animation. Build writes the command-line
 * LaunchFromMsConvertedVersion result into the page context, then returns a
 * StoreVersionConvertationViewModel when the context's ConvertationRequired is true and an
 * InstallIsAbortedStepViewModel otherwise.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Base.Logging;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for InstallIsAbortedStepPortrait.xaml
    /// </summary>
    public partial class InstallIsAbortedStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstallIsAbortedStepPortrait"/> class.
        /// </summary>
        public InstallIsAbortedStepPortrait()
        {
            AnimationSeconds = .4f;
            PageLoadAnimation = Animation.PageAnimationType.None;

            InitializeComponent();
        }

        public override void Initialize()
        {
        }

        public override BindableBase Build(PageContext pageContext)
        {
            // The flag is assigned before ConvertationRequired is read and before either view
            // model is built, so whichever one is created receives the context with the flag set.
            pageContext.LaunchFromMsConvertedVersion = App.Get<CommandLineArgs>().LaunchFromMsConvertedVersion();
            return pageContext.ConvertationRequired
                ? new StoreVersionConvertationViewModel(pageContext)
                : new InstallIsAbortedStepViewModel(pageContext);
        }
    }
}
