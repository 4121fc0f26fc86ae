/*
 * Makes sure the destination folder exists and grants access to it through
 * FileSystemAccessManager. There is no try/catch, so an error while creating the folder or
 * granting access propagates to the caller, and neither OnError nor Finish is raised.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class SetPermissionsStep : IProcessStep
    {
        private readonly string _destination;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public SetPermissionsStep(string destination)
        {
            _destination = destination;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            var aclManager = App.Get<FileSystemAccessManager>();
            if (!Directory.Exists(_destination))
            {
                Directory.CreateDirectory(_destination);
            }

            aclManager.GrantAcl(_destination);
            Finish?.Invoke(this, EventArgs.Empty);
        }
    }
}
