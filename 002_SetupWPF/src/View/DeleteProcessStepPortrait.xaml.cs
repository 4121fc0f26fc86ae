/*
 * Page for the delete-process step that sets up its load animation and hands out a view model
 * built from the page context.
 */
using SetupWPF.Base.Bindable;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;

namespace SetupWPF.View
{
    public partial class DeleteProcessStepPortrait : BasePage
    {
        public DeleteProcessStepPortrait()
        {
            AnimationSeconds     = 0.8f;
            PageLoadAnimation    = PageAnimationType.SlideAndFadeInFromRight;
            InitializeComponent();
        }

        public override BindableBase Build(PageContext pageContext)
        {
            // Each call returns a new view model wrapping the given context.
            return new DeleteProcessStepViewModel(pageContext);
        }
    }
}
