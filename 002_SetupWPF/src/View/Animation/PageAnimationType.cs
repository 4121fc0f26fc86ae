namespace SetupWPF.View.Animation
{
    public enum PageAnimationType
    {
        None,
        SlideAndFadeInFromRight,
        SlideAndFadeFromBottom,
        SlideAndFadeOutToLeft
    }
}
