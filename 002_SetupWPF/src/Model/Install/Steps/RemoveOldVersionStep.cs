/*
 * Removes a previous installation that sits beside the given install folder. Execute replaces the
 * folder with a sibling folder and grants access to it, then hands removal to RemoveAppManager.
 * Exceptions are only logged and OnError is never raised; Finish is always raised.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class RemoveOldVersionStep : IProcessStep
    {
        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        private string _installFolder;
        private readonly RemoveAppManager _removeAppManager = App.Get<RemoveAppManager>();
        private readonly FileSystemAccessManager _aclManager = App.Get<FileSystemAccessManager>();
        private readonly bool _isMigratedBraredexPlay;

        public RemoveOldVersionStep(string installFolder, bool isMigratedBraredexPlay)
        {
            _installFolder = installFolder;
            _isMigratedBraredexPlay = isMigratedBraredexPlay;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                if (_isMigratedBraredexPlay)
                {
                    // The parent folder is joined with the product name, so C:\Apps\Current
                    // becomes C:\Apps\<product name>. The field is overwritten, so another call to
                    // Execute would start from the path already changed.
                    _installFolder = Path.Combine(new DirectoryInfo(_installFolder).Parent.FullName, Properties.Resources.ProductName);
                }
                else
                {
                    // In a non-migrated install, the old folder is named by the old executable
                    // resource.
                    _installFolder = Path.Combine(new DirectoryInfo(_installFolder).Parent.FullName, Properties.Resources.OldExecutableFileName);
                }

                // Access is granted before removal so that restrictive permissions on the old
                // folder do not block deleting it.
                _aclManager.GrantAcl(_installFolder);
                _removeAppManager.RemoveOld(_installFolder);
            }
            catch (Exception e)
            {
                Logger.LogError($"[RemoveOldVersionStep - Execute] {e}");
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
