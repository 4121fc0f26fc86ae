namespace SetupWPF.Model.Commands
{
    public interface ICommand
    {
        void Execute();
    }
}
