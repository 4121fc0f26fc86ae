namespace SetupWPF.Model.Games
{
    // Compared by name with TemplateOptions.FlowType; the server's values are not known here.
    public enum FlowType
    {
    }
}
