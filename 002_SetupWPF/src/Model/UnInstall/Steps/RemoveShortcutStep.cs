/*
 * Removes .lnk files from the desktop, Start menu and Startup folders when their target path
 * contains the current or old executable file name. Failures are swallowed per shortcut and per
 * folder, so one unreadable link or missing folder leaves the rest to check. OnError and
 * ErrorTracker are reached only if something outside Remove throws.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.UnInstall.Steps
{
    internal class RemoveShortcutStep : IProcessStep
    {
        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;
        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                Remove(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                Remove(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
                Remove(Environment.GetFolderPath(Environment.SpecialFolder.Startup));
            }
            catch (Exception e)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                App.Get<ErrorTracker>().Track(e.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void Remove(string folder)
        {
            try
            {
                // Without a search option only the folder itself is searched, not subfolders such
                // as Start menu program groups.
                var shortcuts = Directory.GetFiles(folder, "*.lnk");
                foreach (var shortcut in shortcuts)
                {
                    // One shortcut that cannot be read or deleted leaves the others to check.
                    try
                    {
                        var shortcutLink = Shortcut.ReadTargetPath(shortcut);
                        if (shortcutLink.TargetPath.Contains(Resources.ExecutableFileNameWithExtension)) File.Delete(shortcut);
                        // If the first check already deleted the file, this delete is a no-op,
                        // since File.Delete does not throw for a missing file.
                        if (shortcutLink.TargetPath.Contains(Resources.OldExecutableFileNameWithExtension)) File.Delete(shortcut);
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }
        }
    }
}
