using System;
using System.IO;
using System.Threading;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    public class RemoveAppManager
    {
        /// <summary>
        /// Deletes the previous installation's folder; its user data was backed up to temp before.
        /// </summary>
        public void RemoveOld(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                Logger.Log($"[RemoveAppManager] Nothing to remove: {folder}");
                return;
            }

            Logger.Log($"[RemoveAppManager] Remove {folder}");
            try
            {
                Directory.Delete(folder, true);
            }
            catch (Exception e)
            {
                // files may still be locked by a closing process; try once more
                Logger.LogWarn($"[RemoveAppManager] {e.Message}");
                Thread.Sleep(2000);
                Directory.Delete(folder, true);
            }
        }
    }
}
