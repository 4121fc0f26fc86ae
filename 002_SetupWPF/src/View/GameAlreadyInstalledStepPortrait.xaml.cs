/*
 * Page with no entry animation whose Build picks one of two view models. Before choosing, it
 * copies the command-line LaunchFromMsConvertedVersion result into the page context, so either
 * view model sees it. ConvertationRequired then selects StoreVersionConvertationViewModel when
 * true and InstallIsAbortedStepViewModel otherwise.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Base.Logging;
using SetupWPF.View.Components;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for GameAlreadyInstalledStepPortrait.xaml
    /// </summary>
    public partial class GameAlreadyInstalledStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GameAlreadyInstalledStepPortrait"/> class.
        /// </summary>
        public GameAlreadyInstalledStepPortrait()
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
            pageContext.LaunchFromMsConvertedVersion = App.Get<CommandLineArgs>().LaunchFromMsConvertedVersion();
            return pageContext.ConvertationRequired
                ? new StoreVersionConvertationViewModel(pageContext)
                : new InstallIsAbortedStepViewModel(pageContext);
        }
    }
}
