using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: AssemblyTitle("SetupWPF")]
[assembly: AssemblyVersion("8.6.0.0")]
[assembly: BootstrapperApplication(typeof(SetupWPF.Engine.BootstrapperEngine))]
[assembly: InternalsVisibleTo("SetupWPF.Tests")]
