/*
 * Creates shortcuts to the installed executable in the user's desktop folder and Start menu
 * folder. Execute raises Start, tries each location in turn, then raises Finish. If creating one
 * shortcut fails, OnError is raised and the error is logged, but the other location is still tried
 * and Finish still follows.
 */
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class AddShortcutStep : IProcessStep
    {
        private readonly string _installFolder;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public AddShortcutStep(string installFolder)
        {
            _installFolder = installFolder;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            CreateShortcut(desktopPath);

            var startMenuPath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
            CreateShortcut(startMenuPath);

            Finish?.Invoke(this, EventArgs.Empty);
        }

        private void CreateShortcut(string destination)
        {
            var shortcutPath = Path.Combine(destination, Resources.ShortCutName);
            // A shortcut that already exists at this path is left as it is, so a rerun never
            // re-points it at a different install folder.
            if (!File.Exists(shortcutPath))
            {
                try
                {
                    var executablePath = Path.Combine(_installFolder, Resources.ExecutableFileNameWithExtension);
                    Shortcut.Create(shortcutPath, executablePath, "", _installFolder, Resources.ShortCutDescription, -32768, "", 0x5);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(this, EventArgs.Empty);
                    Logger.LogError($"[CreateShortcut] {e}");
                }
            }
        }
    }
}
