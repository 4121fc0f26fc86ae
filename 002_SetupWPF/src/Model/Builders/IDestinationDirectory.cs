namespace SetupWPF.Model.Builders
{
    public interface IDestinationDirectory
    {
        string Path { get; }
    }
}
