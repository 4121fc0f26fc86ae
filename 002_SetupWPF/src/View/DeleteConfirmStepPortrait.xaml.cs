/*
 * Page that slides up from the bottom over 0.4 s and binds to a DeleteConfirmStepViewModel built
 * from the context passed to SetContext; its Icon image is not used from code.
 */
using System.Windows.Controls;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Logging;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    /// <summary>
    /// Interaction logic for DeleteConfirmStepPortrait.xaml
    /// </summary>
    public partial class DeleteConfirmStepPortrait : BasePage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteConfirmStepPortrait"/> class.
        /// </summary>
        public DeleteConfirmStepPortrait()
        {
            // These assignments run after the BasePage constructor, so the page is already hidden
            // and waits for Loaded to animate in.
            AnimationSeconds = .4f;
            PageLoadAnimation = PageAnimationType.SlideAndFadeFromBottom;
            InitializeComponent();
        }

        public override void Initialize()
        {
        }

        public override BindableBase Build(PageContext pageContext)
        {
            return new DeleteConfirmStepViewModel(pageContext);
        }
    }
}
