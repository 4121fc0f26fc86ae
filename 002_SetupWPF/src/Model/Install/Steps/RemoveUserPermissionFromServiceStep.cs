/*
 * Install step that removes the user's access entry from the service folder of the installed
 * bundle through FileSystemAccessManager.RemoveUserAcl. Any exception is logged and raises
 * OnError, and Finish is raised in every case.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.SystemInfo;
using System;

namespace SetupWPF.Model.Install.Steps
{
    public class RemoveUserPermissionFromServiceStep : SetupWPF.Model.Steps.IProcessStep
    {
        public event EventHandler Start;
        public event EventHandler Finish;
        public event EventHandler OnError;
        public event Action<double> OnProgress;

        private readonly string _destination;
        FileSystemAccessManager _aclManager;

        public RemoveUserPermissionFromServiceStep(string destination)
        {
            _aclManager = App.Get<FileSystemAccessManager>();
            _destination = destination;
        }

        public void Execute()
        {
            try
            {
                Start?.Invoke(this, EventArgs.Empty);
                // The path is destination\bundle\service folder, where the bundle part is
                // RelevantBundle.ToString() as set by GetBundleInfoStep. A null RelevantBundle
                // throws here and ends in OnError, then Finish.
                _aclManager.RemoveUserAcl(System.IO.Path.Combine(_destination, App.Get<AppVersionManager>().RelevantBundle.ToString(), Properties.Resources.BraredexPlayClientServiceFolder));
            }
            catch (Exception e)
            {
                Logger.LogError("[RemoveUserPermissionFromServiceStep] " + e.ToString());
                OnError?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
