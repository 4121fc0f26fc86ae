/*
 * Holds shared static page settings: an 11-unit corner radius and a page 400 wide by 515 high.
 */
using System.Windows;

namespace SetupWPF.View.Settings
{
    public class AppConfigurator
    {
        public static double PageCornerRadius = 11;
        public static Size Size = new Size
        {
            Height = 515,
            Width = 400,
        };
    }
}
