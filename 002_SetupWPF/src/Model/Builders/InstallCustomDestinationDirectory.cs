/*
 * Builds an install path by appending the product name to a folder the caller supplies; a null or
 * empty folder leaves Path null.
 */
using System.IO;
using SetupWPF.Properties;

namespace SetupWPF.Model.Builders
{
    public class InstallCustomDestinationDirectory : IDestinationDirectory
    {
        public string Path { get; private set; }
        
        public InstallCustomDestinationDirectory(string pathDir)
        {
            if (string.IsNullOrEmpty(pathDir))
            {
                return;
            }

            Path = System.IO.Path.Combine(pathDir, Resources.ProductName);
        }
    }
}
