/*
 * Deletes the temporary folder and everything in it. Any failure, including a missing folder
 * (Directory.Delete throws in that case), raises OnError and is sent to ErrorTracker; Finish is
 * always raised afterwards.
 */
using SetupWPF.Base.LoC;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Steps;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Steps
{
    public class RemoveTempFilesStep : IProcessStep
    {
        private readonly string _tempFolderPath;

        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public RemoveTempFilesStep(string tempFolderPath)
        {
            _tempFolderPath = tempFolderPath;
        }

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);
            try
            {
                // Recursive is true, so subfolders and files are removed; without it, deleting a
                // non-empty folder would throw.
                Directory.Delete(_tempFolderPath, true);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }

        }
    }
}
