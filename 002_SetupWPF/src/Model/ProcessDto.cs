namespace SetupWPF.Model
{
    public class ProcessDto
    {
    }
}
