/*
 * Registers a custom URI protocol under HKEY_CLASSES_ROOT so that links using it launch the
 * installed executable. The command key's default value is the quoted executable path followed by
 * %1, which the Windows shell replaces with the full URI. The protocol key gets an empty "URL
 * Protocol" value, which marks it as a URL handler. Exceptions raise OnError, and Finish is always
 * raised.
 */
using Microsoft.Win32;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class UpdateUriShcemeStep : IProcessStep
    {
        private readonly string _executablePath;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public UpdateUriShcemeStep(string installFolder)
        {
            // The executable path is built once, from the install folder passed to the
            // constructor.
            _executablePath = Path.Combine(installFolder, Resources.ExecutableFileNameWithExtension);
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                var commandKey = Registry.ClassesRoot.CreateSubKey(Resources.UriShcemeCommandKey);
                if (commandKey != null)
                {
                    commandKey.SetValue(string.Empty, $"\"{_executablePath}\" %1");
                    commandKey.Close();
                }
                var protocolKey = Registry.ClassesRoot.CreateSubKey(Resources.UriShcemeProtocolKey);
                if (protocolKey != null)
                {
                    protocolKey.SetValue("URL Protocol", $"");
                    protocolKey.SetValue(string.Empty, "URL:braredexplay Protocol");
                    protocolKey.Close();
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
