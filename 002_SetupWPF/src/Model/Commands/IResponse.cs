namespace SetupWPF.Model.Commands
{
    public interface IResponse<T>
    {
        void OnResponse(T response);
    }
}
