using System;

namespace SetupWPF.Model.Validation
{
    public interface ILaunchValidator
    {
        /// <summary>
        /// False when the launch must not go on; the OnError callback then gets the reason.
        /// </summary>
        bool Validate();

        void OnError(Action<string> callback);
    }
}
