/*
 * Adds the installed executable to a per-user registry key whose path comes from resources, using
 * the product name as the value name and a run-with-os argument in the command. Execute opens the
 * key for writing, or creates it when it is missing. Any exception raises OnError without logging,
 * and Finish is raised from the finally block in every case.
 */
using Microsoft.Win32;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class AddToAutorunStep : IProcessStep
    {
        private readonly string _installFolder;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public AddToAutorunStep(string installFolder)
        {
            _installFolder = installFolder;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            RegistryKey autoRunKey = null;
            try
            {
                autoRunKey = Registry.CurrentUser.OpenSubKey(Resources.RegistryRunWithOsPath, true);
                // OpenSubKey returns null when the key does not exist, so the else branch creates
                // the key and writes the same value there.
                if (autoRunKey != null)
                {
                    autoRunKey.SetValue(Resources.ProductName, ExecutablePathWithArgs());
                    autoRunKey.Close();
                }
                else
                {
                    autoRunKey = Registry.CurrentUser.CreateSubKey(Resources.RegistryRunWithOsPath);
                    if (autoRunKey != null)
                    {
                        autoRunKey.SetValue(Resources.ProductName, ExecutablePathWithArgs());
                        autoRunKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                autoRunKey?.Close();
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private string ExecutablePathWithArgs()
        {
            var executablePath = Path.Combine(_installFolder, Resources.ExecutableFileNameWithExtension);
            // The quotes keep a path with spaces together as one token, so an install folder of
            // "C:\Program Files\App" yields "\"C:\Program Files\App\<exe>\" --args -run-with-os".
            return "\"" + executablePath + "\"" + " --args -run-with-os";
        }
    }
}
