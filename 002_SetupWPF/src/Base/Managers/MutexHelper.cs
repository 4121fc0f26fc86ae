using System;
using System.Threading;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// One setup at a time: a named mutex held for the life of the process.
    /// </summary>
    public static class MutexHelper
    {
        private const string MutexName = "BraredexPlaySetup-5A1F3C0E-7B2D-4E8A-9C61-0F4D2B8E3A77";

        private static Mutex _mutex;

        /// <summary>
        /// False while another instance holds the mutex.
        /// </summary>
        public static bool WaitOne()
        {
            if (_mutex != null)
            {
                return true;
            }

            var mutex = new Mutex(true, MutexName, out var createdNew);
            if (!createdNew)
            {
                try
                {
                    // the owner may have ended without releasing it
                    if (!mutex.WaitOne(0, false))
                    {
                        mutex.Dispose();
                        Logger.Log("[MutexHelper] Another instance is running");
                        return false;
                    }
                }
                catch (AbandonedMutexException)
                {
                    // now owned by this process
                }
            }

            _mutex = mutex;
            return true;
        }

        /// <summary>
        /// Lets another instance start (e.g. the elevated relaunch).
        /// </summary>
        public static void Release()
        {
            var mutex = _mutex;
            _mutex = null;
            if (mutex == null)
            {
                return;
            }

            try
            {
                mutex.ReleaseMutex();
            }
            catch (Exception e)
            {
                // Mutex is thread-affine; closing the last handle still frees the name
                Logger.LogWarn($"[MutexHelper] {e.Message}");
            }

            mutex.Dispose();
        }
    }
}
