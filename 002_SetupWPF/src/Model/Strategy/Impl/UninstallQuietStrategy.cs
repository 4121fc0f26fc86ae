using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Engine;
using SetupWPF.Model.UnInstall.Steps;
using SetupWPF.Navigation;

namespace SetupWPF.Model.Strategy.Impl
{
    /// <summary>
    /// Answers Burn's "-uninstall -quiet" call made when a newer bundle replaces this one:
    /// removes only this bundle's registration, no files or settings, and shows nothing.
    /// </summary>
    public class UninstallQuietStrategy : IAppLaunchStrategy
    {
        private BootstrapperEngine _engine;

        public void Invoke()
        {
            Logger.Log($"{GetType()} run");

            // Burn plans only after Detect, which BootstrapperEngine.Run starts once Invoke returns.
            _engine = App.Get<BootstrapperEng>().Bootstrapper;
            _engine.DetectComplete += OnDetectComplete;
        }

        private void OnDetectComplete(object sender, DetectCompleteEventArgs args)
        {
            _engine.DetectComplete -= OnDetectComplete;
            Logger.Log($"{GetType().Name} DetectComplete, status: {args.Status}");

            var unInstallStep = new UnInstallBraredexPlayStep(_engine);
            unInstallStep.Finish += (s, a) =>
            {
                Logger.Log($"{GetType().Name} finished");
                App.Get<NavigationManager>().Shutdown(0);
            };
            unInstallStep.Execute();
        }
    }
}
