/*
 * Sizes the window to the configured Size and keeps it there by pinning the minimum and maximum to
 * the same values. A left-button press anywhere drags the window. After the content has rendered,
 * the code fits the page container and its rounded geometry to that size, then centres the window
 * on the primary screen.
 */
using System;
using System.Windows;
using SetupWPF.Base.Logging;
using SetupWPF.View.Components;
using SetupWPF.View.Settings;
using static SetupWPF.View.Settings.AppConfigurator;

namespace SetupWPF
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            MaxWidth = MinWidth = Width = AppConfigurator.Size.Width;
            MaxHeight = MinHeight = Height = AppConfigurator.Size.Height;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            MouseLeftButtonDown += (_, _) => DragMove();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            try
            {
                base.OnContentRendered(e);

                PageContainer.Width = Width = MaxWidth = MinWidth = AppConfigurator.Size.Width;
                PageContainer.Height = Height = MaxHeight = MinHeight = AppConfigurator.Size.Height;
            
                PageGeometry.Rect = new Rect(AppConfigurator.Size);
                PageGeometry.RadiusX = PageGeometry.RadiusY = PageCornerRadius;

                CenterWindowOnScreen();
            }
            catch (Exception ex)
            {
                // Only the message is logged, so the window keeps whatever size had been applied
                // before the failure.
                Logger.LogError(ex.Message);
            }
        }

        private void CenterWindowOnScreen()
        {
            var screenWidth = SystemParameters.PrimaryScreenWidth;
            var screenHeight = SystemParameters.PrimaryScreenHeight;
            // For a 1920-wide screen and an 800-wide window, Left = 960 - 400 = 560.
            Left = screenWidth / 2 - Width / 2;
            Top = screenHeight / 2 - Height / 2;
        }
    }
}
