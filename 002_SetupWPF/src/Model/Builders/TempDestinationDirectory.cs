/*
 * Staging folder: the system temp path with the product name appended, computed once at
 * construction.
 */
using System.IO;
using SetupWPF.Properties;

namespace SetupWPF.Model.Builders
{
    public class TempDestinationDirectory : IDestinationDirectory
    {
        public string Path { get; private set; }

        public TempDestinationDirectory()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Resources.ProductName);
        }
    }
}
