/*
 * Common base for the setup pages. It fixes each page to the configured size, hides the page at
 * construction, and reveals it on Loaded either through a slide-and-fade animation or at once. It
 * also builds the DataContext through an overridable Build. Subclasses set AnimationSeconds and
 * PageLoadAnimation in their constructors, which run after this constructor but before Loaded, so
 * their values drive the entry animation. SetContext must be called to bind a view model, and
 * GoBack steps the hosting navigation service back and then tells the NavigationManager.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using SetupWPF.View.Animation;
using SetupWPF.ViewModel;
using PageAnimation = SetupWPF.View.Animation.PageAnimation;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.LoC;
using SetupWPF.Navigation;
using SetupWPF.View.Settings;
using SetupWPF.Base.Logging;

namespace SetupWPF.View
{
    /// <summary>
    /// Base class responsible for handling page fading in and out and configuring width and height 
    /// </summary>
    public class BasePage : Page, IView
    {
        /// <summary>
        /// Gets the type of the page load animation.
        /// </summary>
        /// <value>
        /// The type of the page load animation.
        /// </value>
        public PageAnimationType PageLoadAnimation { get; set; } = PageAnimationType.SlideAndFadeInFromRight;
        /// <summary>
        /// AnimateOut animates only SlideAndFadeOutToLeft; any other value makes it return at once.
        /// </summary>
        public PageAnimationType PageUnloadAnimation { get; set; } = PageAnimationType.SlideAndFadeOutToLeft;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePage"/> class.
        /// </summary>
        public BasePage()
        {
            // This runs before subclass constructors, so it always sees the default
            // SlideAndFadeInFromRight and hides the page; subclasses that switch to None are made
            // visible in OnPageLoaded instead.
            if (PageLoadAnimation != PageAnimationType.None)
            {
                Visibility = Visibility.Hidden;
            }
            // Loaded can fire again for a page that is navigated back to, so Unloaded detaches the
            // Navigating handler that Loaded attaches.
            Loaded += OnPageLoaded;
            Unloaded += OnPageUnloaded;
        }

        /// <summary>
        /// Gets or sets the animation seconds.
        /// </summary>
        /// <value>
        /// The animation seconds.
        /// </value>
        public float AnimationSeconds { get; set; } = .8f;

        private NavigationService _navigationService;
        /// <summary>
        /// Called when [activated].
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Subclasses return their view model here; the base returns null, which leaves DataContext
        /// empty after SetContext.
        /// </summary>
        public virtual BindableBase Build(PageContext pageContext)
        {
            return null;
        }

        public void SetContext(PageContext pageContext)
        {
           DataContext =  Build(pageContext);
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            if (_navigationService != null)
            {
                _navigationService.Navigating -= OnNavigating;
            }
        }

        /// <summary>
        /// Called when [page loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected virtual async void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            // Equal minimum, maximum and actual sizes stop the layout from stretching or shrinking
            // the page.
            this.MaxWidth = this.MinWidth = this.Width = AppConfigurator.Size.Width;
            this.MaxHeight = this.MinHeight = this.Height = AppConfigurator.Size.Height;

            // Kept for Unloaded: by then the page has left the frame and NavigationService is null.
            _navigationService = NavigationService.GetNavigationService(this);
            if (_navigationService != null)
            {
                _navigationService.Navigating += OnNavigating;
            }

            // An exception from the animation is caught here and the page is shown anyway, because
            // this async void handler has no caller to receive it and the page would otherwise
            // stay hidden.
            try
            {
                if (PageLoadAnimation != PageAnimationType.None)
                {
                    await AnimateIn();
                }
                else
                {
                    Visibility = Visibility.Visible;
                }
            }
            catch (Exception err)
            {
                Visibility = Visibility.Visible;
                Logger.LogError($"Start animation - AnimateIn {err.Message}");
            }
        }

        /// <summary>
        /// Values other than the two handled here complete without animating.
        /// </summary>
        public async Task AnimateIn()
        {
            switch (PageLoadAnimation)
            {
                case PageAnimationType.SlideAndFadeInFromRight:
                    await PageAnimation.SlideAndFadeInFromRight(this, AnimationSeconds);
                    break;

                case PageAnimationType.SlideAndFadeFromBottom:
                    await PageAnimation.SlideAndFadeInFromBottom(this, AnimationSeconds);
                    break;
            }
        }

        public async Task AnimateOut()
        {
            if (PageUnloadAnimation == PageAnimationType.SlideAndFadeOutToLeft)
            {
                await PageAnimation.SlideAndFadeOutToLeft(this, AnimationSeconds);
            }
        }

        /// <summary>
        /// Navigates back.
        /// </summary>
        public  void GoBack()
        {
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                // Go back in the navigation stack
                NavigationService.GoBack();
                // This is reached only when a back step was possible, so the NavigationManager is
                // told only alongside a real GoBack.
                App.Get<NavigationManager>().SetPreviousPage();
            }
            
        }

        /// <summary>
        /// Called when [go back click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        public void OnGoBackClick(object sender, MouseButtonEventArgs e)
        {
            GoBack();
        }
    }
}
