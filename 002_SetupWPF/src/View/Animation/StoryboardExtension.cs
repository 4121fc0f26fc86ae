/*
 * Helpers that append preset Margin and Opacity animations to a Storyboard for the page and
 * element animation extensions. Slides animate Margin with an exponential ease, so they shift
 * content without changing its width or height, and fades animate Opacity. Animations added
 * without a target act on whatever object the storyboard is later begun on. The slide helpers
 * catch and log any exception, which leaves the storyboard without that animation, while the fade
 * and looping helpers let exceptions propagate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SetupWPF.Base.Logging;

namespace SetupWPF.View.Animation
{
    public static class StoryboardExtension
    {
        public static void AddSlideFromRight(this Storyboard storyboard, float seconds, double offset, float ratio = 0.9f, FrameworkElement target = null)
        {
            try
            {
                // The start margin pushes the left edge right by offset and the right edge out by
                // the same amount, so the width stays the same. With offset 800 the element begins
                // 800 units to the right and ends at margin 0. Ending at Thickness(0) replaces any
                // margin the element had, and DecelerationRatio 0.9 spends the last 90% of the
                // duration slowing down.
                var slideAnimation = new ThicknessAnimation
                {
                    Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                    From = new Thickness(offset, 0, -offset, 0),
                    To = new Thickness(0),
                    DecelerationRatio = ratio,
                    EasingFunction = new ExponentialEase()
                };

                // With no target, the animation applies to the object passed to Storyboard.Begin.
                if (target != null)
                    Storyboard.SetTarget(slideAnimation, target);

                Storyboard.SetTargetProperty(slideAnimation, new PropertyPath("Margin"));
                storyboard.Children.Add(slideAnimation);
            }
            catch (Exception ex)
            {
                Logger.LogError($"[AddSlideFromRight] {ex}");
            }
        }

        public static void AddSlideFromBottom(this Storyboard storyboard, float seconds, double offset, float ratio = 0.9f)
        {
            try
            {
                // Same scheme vertically: the element starts offset units below its place and
                // rises to margin 0.
                var slideAnimation = new ThicknessAnimation
                {
                    Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                    From = new Thickness(0, offset, 0, -offset),
                    To = new Thickness(0),
                    DecelerationRatio = ratio,
                    EasingFunction = new ExponentialEase()
                };

                Storyboard.SetTargetProperty(slideAnimation, new PropertyPath("Margin"));
                storyboard.Children.Add(slideAnimation);
            }
            catch (Exception ex)
            {
                Logger.LogError($"[AddSlideFromBottom] {ex}");
            }
        }

        public static void AddSlideToLeft(this Storyboard storyboard, float seconds, double offset, float ratio = 0.9f, FrameworkElement target = null)
        {
            try
            {
                // Reverse of the slide from the right: it starts at margin 0 and ends shifted left
                // by offset, with its width kept.
                var slideAnimation = new ThicknessAnimation
                {
                    Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                    From = new Thickness(0),
                    To = new Thickness(-offset, 0, offset, 0),
                    DecelerationRatio = ratio,
                    EasingFunction = new ExponentialEase()
                };

                if (target != null)
                    Storyboard.SetTarget(slideAnimation, target);

                Storyboard.SetTargetProperty(slideAnimation, new PropertyPath("Margin"));
                storyboard.Children.Add(slideAnimation);
            }
            catch (Exception ex)
            {
                Logger.LogError($"[AddSlideToLeft] {ex}");
            }
        }

        public static void AddFadeIn(this Storyboard storyboard, float seconds)
        {
            var fadeAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 0,
                To = 1,
                EasingFunction = new ExponentialEase()
            };

            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeAnimation);
        }

        public static void AddFadeOut(this Storyboard storyboard, float seconds)
        {
            var fadeAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 1,
                To = 0,
                EasingFunction = new ExponentialEase()
            };

            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(fadeAnimation);
        }

        public static void AddLoopedVerticalMovement(this Storyboard storyboard, FrameworkElement target, float seconds, double offset)
        {
            // EaseInOut slows the motion at both ends of each swing.
            var ease = new ExponentialEase { EasingMode = EasingMode.EaseInOut };
            // The target's margin is read once, at call time. Each cycle moves the top up and the
            // bottom down by offset, and AutoReverse brings them back, so one full bob takes twice
            // the given seconds and repeats forever. With a top margin of 20 and offset 5, the top
            // moves between 20 and 15.
            var animation = new ThicknessAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = new Thickness(target.Margin.Left, target.Margin.Top, target.Margin.Right, target.Margin.Bottom),
                To = new Thickness(target.Margin.Left, target.Margin.Top - offset, target.Margin.Right, target.Margin.Bottom + offset),
                EasingFunction = ease,
                RepeatBehavior = RepeatBehavior.Forever,
                AutoReverse = true
            };

            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Margin"));
            storyboard.Children.Add(animation);
        }

        public static void AddPulsedFade(this Storyboard storyboard, float seconds, double fadeRate = 0)
        {
            // Opacity swings from 1 to fadeRate and back without end; the default 0 fades fully
            // out, while 0.5 only dims to half.
            var fade = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 1,
                To = fadeRate,
                EasingFunction = new ExponentialEase(),
                RepeatBehavior = RepeatBehavior.Forever,
                AutoReverse = true
            };

            Storyboard.SetTargetProperty(fade, new PropertyPath("Opacity"));
            storyboard.Children.Add(fade);
        }
    }
}
