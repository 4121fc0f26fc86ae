/*
 * Runs an Install through the WiX bootstrapper engine. Execute plans the action, subscribes
 * handlers to the engine's events, and calls Apply. Finish comes from the engine's ApplyComplete
 * event and OnError from its Error event, so completion is signalled by engine callbacks rather
 * than by Execute returning.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Engine;
using SetupWPF.Model.Steps;
using System;

namespace SetupWPF.Model.Install.Steps
{
    public class RegistrationInOsStep : IProcessStep
    {
        private readonly BootstrapperEngine _engine;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RegistrationInOsStep(BootstrapperEngine engine = null)
        {
            // When no engine is passed in, the one held by the registered BootstrapperEng is used.
            _engine = engine ?? App.Get<BootstrapperEng>().Bootstrapper;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            Logger.Log("RegistrationInOsStep Plan");
            _engine.Engine.Plan(LaunchAction.Install);

            _engine.ResolveSource += (s, ar) =>
            {
                Logger.Log("RegistrationInOsStep ResolveSource");
                // The payload source is pointed at the path held in the WixBundleOriginalSource
                // variable, and then Detect is called.
                _engine.Engine.SetLocalSource(ar.PackageOrContainerId, ar.PayloadId, _engine.Engine.StringVariables["WixBundleOriginalSource"]);
                _engine.Engine.Detect();

            };
            _engine.Progress += (s, ar) => OnProgress?.Invoke(ar.ProgressPercentage);

            _engine.ApplyComplete += (sender, args) =>
            {
                Logger.Log("RegistrationInOsStep ApplyComplete");
                Finish?.Invoke(this, EventArgs.Empty);
            };

            _engine.Error += (sender, args) =>
            {
                Logger.Log("RegistrationInOsStep Error: " + args.ErrorMessage);
                OnError?.Invoke(this, EventArgs.Empty);
            };

            Logger.Log("RegistrationInOsStep Waiting");
            // IntPtr.Zero passes no parent window handle to Apply.
            _engine.Engine.Apply(IntPtr.Zero);
        }
    }
}
