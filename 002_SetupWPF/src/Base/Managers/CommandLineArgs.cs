/*
 * Reads the process command line to find paths, an address, a language and switches that steer the
 * setup, and picks the launch mode. Each value option is found as the first argument containing
 * its prefix, and its value is the text after the last '='. Lookups that can fail catch the error
 * and return null or false. The log folder choice depends on the launch type, which checks the
 * running file's name before any switch.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SetupWPF.Base.LoC;
using SetupWPF.Engine;
using SetupWPF.Properties;

namespace SetupWPF.Base.Managers
{
    public class CommandLineArgs
    {
        /// <summary>
        /// Returns null when no argument contains -burn.clean.room=. A value that itself holds '='
        /// keeps only its last piece, so a=b gives b.
        /// </summary>
        public string GetSelfPathFromArgsLine()
        {
            try
            {
                return System.Environment.GetCommandLineArgs()
                    .FirstOrDefault(x => x.Contains("-burn.clean.room="))?
                    .Split('=')
                    .LastOrDefault();
            }
            catch (Exception e)
            {
                return null;
            }
        }
        
        public string GetInstallFolderFromArgsLine()
        {
            try
            {
                // A quote becomes a backslash, and doubled backslashes are collapsed on return, so
                // C:\Games\" turns into C:\Games\\ and comes back as C:\Games\.
                string result = System.Environment.GetCommandLineArgs()
                    .FirstOrDefault(x => x.Contains("-installFolder="))?
                    .Split('=')
                    .LastOrDefault()?.Replace('"', '\\');

                // The value is returned only if it has a drive separator, is rooted, exists and
                // passes the validator. Anything else, or any exception, gives null.
                if (result.Contains(":\\"))
                {
                    if (Path.IsPathRooted(result))
                    {
                        if (Directory.Exists(result))
                        {
                            if (App.Get<Validator>().IsWin7x32PathValid(result))
                            {
                                return result.Replace("\\\\", "\\");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return null;
        }

        public string GetSocketAddress()
        {
            try
            {
                return System.Environment.GetCommandLineArgs()
                    .FirstOrDefault(x => x.Contains("-socket="))?
                    .Split('=')
                    .LastOrDefault();
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// The order sets precedence: the uninstaller file name wins over every switch, and -silent
        /// wins over -background-update when both are given.
        /// </summary>
        public AppLaunchType GetLaunchType()
        {
            if (GetProcessFileName() == Resources.UninstallerName)
            {
                return AppLaunchType.Remove;
            }

            var args = System.Environment.GetCommandLineArgs();
            
            // Matching here is on whole arguments, so -uninstall counts only together with -quiet
            // and otherwise falls through.
            if (args.Contains("-uninstall") && args.Contains("-quiet"))
            {
                return AppLaunchType.UninstallQuiet;
            }
            
            if (args.Contains("/uninstall"))
            {
                return AppLaunchType.Remove;
            }
            
            if (args.Contains("-silent"))
            {
                return AppLaunchType.InstallSilent;
            }
            
            if (args.Contains("-background-update"))
            {
                return AppLaunchType.BackgroundUpdate;
            }

            return AppLaunchType.Install;
        }

        public string GetLogFolderFromArgsLine()
        {
            // if app launched for background-update - write logs to ClearRoom that called the update process
            if (GetLaunchType() == AppLaunchType.BackgroundUpdate)
            {
                try
                {
                    var pathToUwpClearRoomExe = System.Environment.GetCommandLineArgs()
                        .FirstOrDefault(item => item.Contains("-burn.clean.room="))?
                        .Split('=')
                        .LastOrDefault()?.Replace("\"", "");

                    // Without the argument, logs go to the working directory. With it, they go to
                    // the folder of that executable, after its quotes are stripped.
                    if (pathToUwpClearRoomExe == null)
                    {
                        return System.Environment.CurrentDirectory;
                    }

                    return new FileInfo(pathToUwpClearRoomExe).Directory.FullName;
                }
                catch (Exception e)
                {
                    return System.Environment.CurrentDirectory;
                }
            }
            
            // Every other launch type logs under the local application data folder.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        }
            
        
        
        /// <summary>
        /// Returns false and leaves lang empty when no argument contains -lang=, because First
        /// throws and the catch absorbs it.
        /// </summary>
        public bool TryGetLang(out string lang)
        {
            lang = string.Empty;
            try
            {
                var langArg = System.Environment.GetCommandLineArgs()
                    .First(item => item.Contains("-lang="));

                lang = langArg.Split('=').LastOrDefault();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool TryGetMicrosoftCampaignId(out string cid)
        {
            var args = System.Environment.GetCommandLineArgs();
            // cid is the whole matching argument, not just the text after '='.
            cid = args.FirstOrDefault(x => x.Contains("-mscid"));
            return cid != null;
        }

        public bool HasStoreSwitch() => System.Environment.GetCommandLineArgs().Contains("-store"); 

        public bool LaunchFromBraredexPlay() => System.Environment.GetCommandLineArgs().Contains("-frompp");

        public bool LaunchFromMsConvertedVersion() => System.Environment.GetCommandLineArgs().Contains("-msconverted");

        public string GetProcessFileName() => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        public bool WaitForDebugger()
        {
            var args = System.Environment.GetCommandLineArgs();
            return args.Contains("-debugger");
        }

        public bool RunBraredexPlayWithDebugger(out string value)
        {
            var args = System.Environment.GetCommandLineArgs();
            // value is likewise the whole first argument containing -debug.
            value = args.FirstOrDefault(x => x.Contains("-debug"));
            return value != null;
        }
    }
}
