namespace SetupWPF.Model.Steps
{
    public interface IProcessStepAsync : IProcessStep
    {
        bool IsDone { get; }

        void ExecuteAsync();
    }
}
