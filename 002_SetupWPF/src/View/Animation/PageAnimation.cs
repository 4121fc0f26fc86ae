/*
 * Extension methods that run entrance and exit animations on pages and elements and return a task
 * that completes once the animation's length has passed. Each one builds a fresh Storyboard and
 * fills it through the StoryboardExtension helpers with a Margin slide and, in most cases, an
 * Opacity fade. It then begins the storyboard, makes the target visible and waits. A caller can
 * await each method to run transitions one after another, since the delay matches the animation
 * duration.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SetupWPF.View.Animation
{
    public static class PageAnimation
    {
        public static async Task SlideAndFadeInFromRight(this Page page, float seconds)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddSlideFromRight(seconds, page.WindowWidth);
            storyboard.AddFadeIn(seconds);
            // Begin(page) supplies the target for the animations added without one, so the slide
            // and the fade both act on this page.
            storyboard.Begin(page);

            page.Visibility = Visibility.Visible;
            // The wait is the duration in whole milliseconds, truncated by the cast; 0.6 seconds
            // waits 600 ms.
            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }

        public static async Task SlideAndFadeInFromBottom(this FrameworkElement element, float seconds)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddSlideFromBottom(seconds, element.Height);
            storyboard.AddFadeIn(seconds);
            storyboard.Begin(element);

            element.Visibility = Visibility.Visible;
            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }

        public static async Task SlideAndFadeInFromBottom(this Page page, float seconds)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddSlideFromBottom(seconds, page.WindowHeight);
            storyboard.AddFadeIn(seconds);
            storyboard.Begin(page);

            page.Visibility = Visibility.Visible;
            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }

        public static async Task SlideAndFadeOutToLeft(this FrameworkElement element, float seconds)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddSlideToLeft(seconds, element.ActualWidth);
            storyboard.AddFadeOut(seconds);
            storyboard.Begin(element);

            element.Visibility = Visibility.Visible;
            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }

        public static async Task TransitionToLeft(this FrameworkElement element, FrameworkElement elementPrev, float seconds)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            // The previous element slides out by its own width while the new one slides in by its
            // own width.
            storyboard.AddSlideToLeft(seconds, elementPrev.ActualWidth, target: elementPrev);
            storyboard.AddSlideFromRight(seconds, element.ActualWidth, target: element);

            elementPrev.Visibility = element.Visibility = Visibility.Visible;

            // Both slides carry explicit targets, so the storyboard is begun with no containing
            // object and moves the two elements together.
            storyboard.Begin();
            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }
    }
}
