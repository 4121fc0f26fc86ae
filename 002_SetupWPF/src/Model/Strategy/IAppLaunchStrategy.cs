namespace SetupWPF.Model.Strategy
{
    public interface IAppLaunchStrategy
    {
        void Invoke();
    }
}
