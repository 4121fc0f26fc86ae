using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    /// <summary>
    /// Upgrade of an old (non-migrated) install: replaces the desktop and start menu shortcuts of the old launcher with
    /// shortcuts to the new one. Places without an old shortcut get none.
    /// </summary>
    public class UpdateShortcutStep : IProcessStep
    {
        private readonly string _installFolder;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public UpdateShortcutStep(string installFolder)
        {
            _installFolder = installFolder;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Update(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                Update(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[UpdateShortcutStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError().With(ExceptionSource.ShortcutInstall));
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Update(string folder)
        {
            var found = false;
            foreach (var shortcut in Directory.GetFiles(folder, "*.lnk"))
            {
                string targetPath;
                try
                {
                    targetPath = Shortcut.ReadTargetPath(shortcut).TargetPath;
                }
                catch (Exception e)
                {
                    Logger.LogWarn($"[UpdateShortcutStep] {shortcut}: {e.Message}");
                    continue;
                }

                if (targetPath == null
                    || !targetPath.EndsWith(Resources.OldExecutableFileNameWithExtension, StringComparison.OrdinalIgnoreCase)
                    && !targetPath.EndsWith(Resources.ExecutableFileNameWithExtension, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Logger.Log($"{GetType().Name}: replace {shortcut} ({targetPath})");
                File.Delete(shortcut);
                found = true;
            }

            if (!found)
            {
                return;
            }

            var shortcutPath = Path.Combine(folder, Resources.ShortCutName);
            var executablePath = Path.Combine(_installFolder, Resources.ExecutableFileNameWithExtension);
            Shortcut.Create(shortcutPath, executablePath, "", _installFolder, Resources.ShortCutDescription, -32768, "", 0x5);
        }
    }
}
