/*
 * Element-level wrappers that build a Storyboard from the StoryboardExtension helpers and begin it
 * on the given element. The slide methods await the animation length so callers can chain steps.
 * The looped movement and the pulsed fade start endless animations and return at once.
 */
using System.Threading.Tasks;
using System.Windows;
using SetupWPF.View.Animation;

namespace SetupWPF.View.Animation
{
    public static class UiElementAnimation
    {
        public static async Task SlideFromRight(this FrameworkElement element, float seconds, float offset)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            // Only the margin is animated; unlike the page versions, opacity and visibility are
            // left as they are.
            storyboard.AddSlideFromRight(seconds, offset);
            storyboard.Begin(element);

            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }

        public static async Task SlideFromRight(this FrameworkElement element, FrameworkElement next, float seconds, float offset)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddSlideFromRight(seconds, offset);
            // One untargeted slide is begun on both elements, so each slides in by the same offset
            // at the same time.
            storyboard.Begin(element);
            storyboard.Begin(next);

            await Task.Delay((int)System.TimeSpan.FromSeconds(seconds).TotalMilliseconds);
        }

        public static void AddVerticalLoopedMovement(this FrameworkElement element, float seconds, float offset)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddLoopedVerticalMovement(element, seconds, offset);
            storyboard.Begin(element);
        }

        public static void AddPulsedFade(this FrameworkElement element, float seconds, double rate)
        {
            var storyboard = new System.Windows.Media.Animation.Storyboard();

            storyboard.AddPulsedFade(seconds, rate);
            storyboard.Begin(element);
        }
    }
}
