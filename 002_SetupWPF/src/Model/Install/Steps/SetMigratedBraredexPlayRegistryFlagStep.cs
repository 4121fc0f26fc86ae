/*
 * Install step that calls WindowsRegistry.MarkAsMigratedBraredexPlay between Start and Finish. It
 * has no try block, so an exception from that call leaves Execute without raising Finish or
 * OnError.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using System;

namespace SetupWPF.Model.Install.Steps
{
    public class SetMigratedBraredexPlayRegistryFlagStep : IProcessStep
    {
        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;

        private readonly WindowsRegistry _registry = App.Get<WindowsRegistry>();

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            _registry.MarkAsMigratedBraredexPlay();

            Finish?.Invoke(this, EventArgs.Empty);
        }
    }
}
