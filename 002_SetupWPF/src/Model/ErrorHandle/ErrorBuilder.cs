/*
 * Turns an exception into an Error report. A builder is created from the exception, can be tagged
 * with a source and marked fatal, and is then turned into an Error by Build or by the implicit
 * conversion. Build gathers processor info, memory load, total memory and the combined message
 * into JSON Data, and adds OS, versions and the device id. If gathering throws, Build logs the
 * failure and returns a reduced Error coded UnableToBuildErrorLog instead of throwing.
 */
using System;
using System.Collections.Generic;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;
using SetupWPF.Engine;
using SetupWPF.Properties;

namespace SetupWPF.Model.ErrorHandle
{
    public class ErrorBuilder
    {
        private readonly Exception _exception;
        private readonly OsInfo _osInfo;
        private readonly DeviceManager _deviceManager;
        private readonly CommandLineArgs _commandLineArgs;
        private readonly AppVersionManager _appVersionManager;
        private readonly MemoryInfoManager _memoryInfoManager;
        private readonly ProcessorInfoManager _processorInfoManager;
        
        private ExceptionSource _source;
        private bool _isFatal;
   
        /// <summary>
        /// Services are looked up here, so the builder must be created once App can supply them.
        /// </summary>
        public ErrorBuilder(Exception exception)
        {
            _exception = exception;
            
            _osInfo = App.Get<OsInfo>();
            _deviceManager = App.Get<DeviceManager>();
            _commandLineArgs = App.Get<CommandLineArgs>();
            _memoryInfoManager = App.Get<MemoryInfoManager>();
            _appVersionManager = App.Get<AppVersionManager>();
            _processorInfoManager = App.Get<ProcessorInfoManager>();
        }

        /// <summary>
        /// Sets an explicit source. If it is never set it stays Unknown, and Build derives a source
        /// from the launch type.
        /// </summary>
        public ErrorBuilder With(ExceptionSource source)
        {
            _source = source;
            return this;
        }

        public ErrorBuilder Fatal()
        {
            _isFatal = true;
            return this;
        }
   

        public Error Build()
        {
            try
            {
                // dwMemoryLoad is a percentage and ullTotalPhys is in bytes, so 8589934592 bytes
                // becomes a totalMemory of 8192 (MB) after two divisions by 1024.
                var memoryStatus = _memoryInfoManager.GetMemoryStatus();

                // Processor info entries are copied first; the three keys below overwrite any
                // entry with the same name.
                var data = new Dictionary<string, string>(_processorInfoManager.GetProcessorInfo())
                {
                    ["usedMemory"] = memoryStatus.dwMemoryLoad + "%",
                    ["totalMemory"] = (memoryStatus.ullTotalPhys / 1024 / 1024).ToString(),
                    ["message"] = BuildExceptionMessage(_exception)
                };

                // ErrorCode is the exception's type name, for example InvalidOperationException.
                return new Error
                {
                    Guid = Guid.NewGuid().ToString(),
                    ExceptionSource = _source == ExceptionSource.Unknown ? SourceByLaunchType() : (int)_source,
                    ErrorCode = _exception.GetType().Name,
                    Os = _osInfo.MajorMinorVersion ?? "Unknown",
                    StackTrace = BuildStackTrace(_exception) ?? "",
                    Data = data.ToJson(),
                    IsFatal = _isFatal,
                    Version = ResourcesConfig.GetVersion() ?? "Unknown",
		            BuildVersion = ResourcesConfig.GetBuildVersion() ?? "Unknown",
                    DeviceId = _deviceManager.GetIdentifier() ?? "Unknown"
                };
            }
            catch (Exception err)
            {
                Logger.Log($"[ErrorTracking.Builder] An error occurred during building the error. {err.Message} {err.StackTrace}");

                // ExceptionSource keeps its default of 0, and Data is sent empty.
                return new Error
                {
                    Guid = Guid.NewGuid().ToString(),
                    ErrorCode = "UnableToBuildErrorLog",
                    // ErrorTracker sends every field: null ones would stop the report
                    Os = _osInfo.MajorMinorVersion ?? "Unknown",
                    StackTrace = "",
                    Data = "",
                    IsFatal = _isFatal,
                    Version = ResourcesConfig.GetVersion() ?? "Unknown",
                    BuildVersion = ResourcesConfig.GetBuildVersion() ?? "Unknown",
                    DeviceId = _deviceManager.GetIdentifier() ?? "Unknown"
                };
            }
        }

        /// <summary>
        /// Lets a builder be passed wherever an Error is expected. Each conversion calls Build, so
        /// every conversion produces a new Guid.
        /// </summary>
        public static implicit operator Error(ErrorBuilder builder) => builder.Build();

        /// <summary>
        /// Maps the launch type to a source. Remove and UninstallQuiet give Uninstall, and
        /// BackgroundUpdate gives UpdateNoUi. Install gives UpdateWithUi in upgrade mode and
        /// Download otherwise. Every other type, InstallSilent included, gives Download.
        /// </summary>
        private int SourceByLaunchType()
        {
            switch (_commandLineArgs.GetLaunchType())
            {
                case AppLaunchType.Remove:
                    return (int) ExceptionSource.Uninstall;

                case AppLaunchType.Install:
                    return _appVersionManager.IsUpgradeMode() ? (int) ExceptionSource.UpdateWithUi : (int) ExceptionSource.Download;
                
                case AppLaunchType.InstallSilent:
                    return (int) ExceptionSource.Download;

                case AppLaunchType.UninstallQuiet:
                    return (int) ExceptionSource.Uninstall;

                case AppLaunchType.BackgroundUpdate:
                    return (int) ExceptionSource.UpdateNoUi;

                default:
                    return (int) ExceptionSource.Download;
            }
        }

        /// <summary>
        /// The inner message goes first, joined by a space, and the whole text is URL-encoded:
        /// inner "timed out" with outer "failed" becomes timed+out+failed.
        /// </summary>
        private string BuildExceptionMessage(Exception exception)
        {
            var message = exception.Message;

            if (exception.InnerException != null)
            {
                message = exception.InnerException.Message + " " +  message;
            }
            
            try
            {
                return System.Net.WebUtility.UrlEncode(message);
            }
            catch
            {
                // If encoding throws, the raw text is kept, with double quotes turned into single
                // ones.
                return message.Replace("\"", "'");
            }
        }

        /// <summary>
        /// The inner stack trace is prepended with no separator and the result is URL-encoded;
        /// Build replaces a null result with an empty string.
        /// </summary>
        private string BuildStackTrace(Exception exception)
        {
            var stackTrace = exception.StackTrace;

            if (exception.InnerException != null)
            {
                stackTrace = exception.InnerException.StackTrace + stackTrace;
            }
            
            return  System.Net.WebUtility.UrlEncode(stackTrace);
        }
    }
}
