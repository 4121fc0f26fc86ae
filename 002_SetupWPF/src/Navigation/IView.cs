namespace SetupWPF.Navigation
{
    /// <summary>
    /// Marks a page the NavigationManager shows.
    /// </summary>
    public interface IView
    {
    }
}
