using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Steps;
using SetupWPF.Navigation;
using SetupWPF.ViewModel;

namespace SetupWPF.Model.Strategy.Impl
{
    /// <summary>
    /// Interactive uninstall: asks on DeleteConfirm, which leads to DeleteProcess.
    /// </summary>
    public class UninstallStrategy : IAppLaunchStrategy
    {
        public readonly IProcessDtoBuilder ProcessDtoBuilder;

        public UninstallStrategy(IProcessDtoBuilder builder)
        {
            ProcessDtoBuilder = builder;
        }

        public void Invoke()
        {
            Logger.Log($"{GetType()} run");

            var dto = ProcessDtoBuilder.Build();
            new ProcessStepCreator(dto).Get(ProcessStep.InitializeLocalizer).Execute();

            App.Get<NavigationManager>().Show(Step.DeleteConfirm, new PageContext { ProcessDto = dto });
        }
    }
}
