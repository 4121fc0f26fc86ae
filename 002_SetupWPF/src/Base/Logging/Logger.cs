/*
 * Writes log lines to a file in the folder named on the command line. Each line is tagged with the
 * game and scheme versions and a timestamp. A single lock serialises every read and write, so the
 * UI thread and the socket listener thread never touch the file at once. Readers get the file back
 * either as URL-escaped text or as an in-memory stream, and DeleteOld clears log files out of
 * local application data.
 */
using System;
using System.IO;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;

namespace SetupWPF.Base.Logging
{
    public static class Logger
    {
        private static string _logName = "BraredexPlay.log";
        private static string _oldLogName = "BraredexPlay.log";

        private static readonly object SyncObj = new object();

        public static void LogWarn(string message)
        {
            Log($"[WARNING] {message}");
        }

        public static void LogError(string message)
        {
            Log($"[ERROR] {message}");
        }

        public static void Log(string message)
        {
            // The folder is resolved again on every call, so writes follow whatever the
            // command-line arguments report at that moment.
            var destination = App.Get<CommandLineArgs>().GetLogFolderFromArgsLine();
            var path = Path.Combine(destination, _logName);

            // Буде записуватись версія гри куди буде проталкуватись новий апдейт
            // Щоб в логах знати яку версію можна було встановити 
            var gameVersion = ResourcesConfig.GetVersion();
            var schemeVersion = ResourcesConfig.GetBuildVersion();
            var info = $"{gameVersion}-{schemeVersion}";

            // The line looks like "8.6.0-0.0.1 <date> -> message"; the G format follows the
            // current culture.
            var log = $"{info} {DateTime.Now:G} -> {message} \n";

            lock (SyncObj)
            {
                try
                {
                    if (!File.Exists(path))
                    {
                        File.WriteAllText(path, log);
                    }
                    else
                    {
                        File.AppendAllText(path, log);
                    }
                }
                catch (Exception e)
                {
                    // Write failures are printed to the console and never reach the caller.
                    Console.WriteLine(e);
                }
            }
        }

        public static string GetLog()
        {
            var logPath = string.Empty;
            var log = string.Empty;

            lock (SyncObj)
            {
                try
                {
                    logPath = Path.Combine(App.Get<CommandLineArgs>().GetLogFolderFromArgsLine(), _logName);
                    log = File.ReadAllText(logPath);
                    // EscapeDataString percent-encodes the whole text, so a space becomes %20.
                    return Uri.EscapeDataString(log);
                }
                catch (Exception)
                {
                    // On a failure this returns whatever was read so far: an empty string if the
                    // read failed, or the raw unescaped text if only the escaping failed.
                    return log;
                }                
            }
        }

        public static Stream LogFileStream()
        {
            try
            {
                lock (SyncObj)
                {
                    var path = Path.Combine(App.Get<CommandLineArgs>().GetLogFolderFromArgsLine(), _logName);
                    var fileBytes = File.ReadAllBytes(path);

                    return new MemoryStream(fileBytes);
                }
            }
            catch (Exception e)
            {
                // The catch sits outside the lock, so LogError takes the lock afresh; callers
                // receive Stream.Null instead of null.
                LogError(e.Message);
            }

            return Stream.Null;
        }

        public static void DeleteOld()
        {
            try
            {
                var oldPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _oldLogName);
                if (File.Exists(oldPath))
                {
                    File.Delete(oldPath);
                }

                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _logName);
                if (!File.Exists(path))
                    return;

                var fileInfo = new FileInfo(path);
                // Whole UTC dates are compared, so a file last accessed yesterday at 23:59 is
                // deleted and one accessed earlier today is kept.
                if (fileInfo.LastAccessTimeUtc.Date < DateTime.UtcNow.Date)
                    File.Delete(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
