namespace SetupWPF.Base.LoC
{
    // Service locator: one shared instance per type, created on first request.
    public static class App
    {
        public static Container Container { get; } = new Container();

        public static T Get<T>()
        {
            return Container.Get<T>();
        }
    }
}
