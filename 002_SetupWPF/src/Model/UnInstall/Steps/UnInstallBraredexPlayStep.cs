/*
 * Runs the bootstrapper uninstall as one step by planning and then applying it, forwarding engine
 * progress percentages to OnProgress.
 */
using System;
using SetupWPF.Base.LoC;
using SetupWPF.Engine;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SetupWPF.Model.Steps;

namespace SetupWPF.Model.UnInstall.Steps
{
  public class UnInstallBraredexPlayStep : IProcessStep
  {
    private readonly BootstrapperEngine _engine;

    public event EventHandler Start;
    public event EventHandler Finish;
    public event EventHandler OnError;
    public event Action<double> OnProgress;

    public UnInstallBraredexPlayStep(BootstrapperEngine engine = null)
    {
      // Without an argument, the application's shared bootstrapper is used.
      _engine = engine ?? App.Get<BootstrapperEng>().Bootstrapper;
    }

    public void Execute()
    {
      Start?.Invoke(this, EventArgs.Empty);
      _engine.Engine.Plan(LaunchAction.Uninstall);
      // Handlers are added on each Execute call and never removed.
      _engine.Progress += (s, ar) => OnProgress?.Invoke(ar.ProgressPercentage);
      // Finish comes from ApplyComplete, not from Execute returning.
      _engine.ApplyComplete += (sender, args) => Finish?.Invoke(this, EventArgs.Empty);
      _engine.Engine.Apply(IntPtr.Zero);
    }
  }
}
