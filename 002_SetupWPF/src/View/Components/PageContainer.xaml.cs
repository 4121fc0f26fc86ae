/*
 * Hosts setup pages in a container whose size is pinned to AppConfigurator.Size, shows each page
 * in MainFrame, and can slide AnimatedBg in. When loaded, it shows only CloseNew among the
 * buttons. If neither a same nor a newer version is installed, it subscribes to ThemesLoaded, and
 * the handler swaps FillBg for ImageBg showing the current theme's image.
 */
using System.Windows;
using System.Windows.Controls;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.View.Animation;
using SetupWPF.View.Settings;
using System.Windows.Media.Animation;
using SetupWPF.Model.Games;
using Image = System.Windows.Controls.Image;

namespace SetupWPF.View.Components
{
    public partial class PageContainer 
    {
        public PageContainer()
        {

            this.Loaded += OnPageLoaded;
            InitializeComponent();

            // Setting min, max and actual size to one value keeps the control from growing or
            // shrinking with its content.
            this.MaxWidth = this.MinWidth = this.Width = AppConfigurator.Size.Width;
            this.MaxHeight = this.MinHeight = this.Height = AppConfigurator.Size.Height;
        }

        public void ShowPage(Page page)
        {
            // The size is read again on every call, so a changed AppConfigurator.Size takes effect
            // at the next ShowPage.
            this.MaxWidth = this.MinWidth = this.Width = AppConfigurator.Size.Width;
            this.MaxHeight = this.MinHeight = this.Height = AppConfigurator.Size.Height;

            // A null page leaves the current frame content in place.
            if (page != null)
            {
                this.MainFrame.Content = page;
            }
        }

        public async void Animate()
        {
            if (this.AnimatedBg != null)
                await UiElementAnimation.SlideFromRight(this.AnimatedBg, 1.3f, 150f);
        }

        protected void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            Minimaze.Visibility = Visibility.Hidden;
            Close.Visibility = Visibility.Hidden;
            CloseNew.Visibility = Visibility.Visible;
            Icon.Visibility = Visibility.Hidden;
            var versionManager = App.Get<AppVersionManager>();

            var isNewerVersionInstalled = versionManager.IsNewerVersionInstalled(true);
            var isSameVersionInstalled = versionManager.IsSameVersionInstalled(true);

            // Either check being true means the handler is never attached, so FillBg stays
            // visible.
            if (isNewerVersionInstalled || isSameVersionInstalled)
                return;

            GameThemeManager.ThemesLoaded += GameThemeManagerOnThemesLoaded;
        }

        void GameThemeManagerOnThemesLoaded()
        {
            // Unsubscribing first makes each subscription run the handler only once.
            GameThemeManager.ThemesLoaded -= GameThemeManagerOnThemesLoaded;

            // Invoke runs the changes on the dispatcher thread that owns these elements and blocks
            // the raising thread until they finish.
            this.Dispatcher.Invoke(() => {
                FillBg.Visibility = Visibility.Hidden;
                ImageBg.Visibility = Visibility.Visible;

                var href = GameThemeManager.Current.Images.Image.Href.NormilizeUriProtocol();

                ImageBg.Source = new BitmapImageLoader(href).Load();
            });
        }
    }
}
