namespace SetupWPF.Analytics
{
    public interface ICollector<T>
    {
        void Send(T data);
    }
}
