/*
 * Holds an installation's folder, build version, version and language as settable properties.
 */
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.SystemInfo
{
  public class RegistryData
  {
    public string BuildVersion { get; set; }
    public string InstalledFolder { get; set; }
    public Language Language { get; set; }
    public string Version { get; set; }
  }
}
