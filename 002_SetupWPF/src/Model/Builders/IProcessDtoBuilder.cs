using SetupWPF.Model.Dtos;

namespace SetupWPF.Model.Builders
{
    public interface IProcessDtoBuilder
    {
        InstallationProcessDto Build();
    }
}
