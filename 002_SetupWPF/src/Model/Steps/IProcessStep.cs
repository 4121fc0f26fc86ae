using System;

namespace SetupWPF.Model.Steps
{
    public interface IProcessStep
    {
        event EventHandler Start;
        event EventHandler Finish;
        event EventHandler OnError;

        /// <summary>
        /// Progress of the step, 0-100.
        /// </summary>
        event Action<double> OnProgress;

        void Execute();
    }
}
