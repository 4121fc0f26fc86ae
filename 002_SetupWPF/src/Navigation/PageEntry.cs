namespace SetupWPF.Navigation
{
    /// <summary>
    /// A page the NavigationManager has shown: the step it was shown for.
    /// </summary>
    public class PageEntry
    {
        public Step Step { get; }

        public PageEntry(Step step)
        {
            Step = step;
        }
    }
}
