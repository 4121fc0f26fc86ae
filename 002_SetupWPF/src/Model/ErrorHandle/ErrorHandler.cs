using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Configuration;
using SetupWPF.Engine;
using SetupWPF.Model.Payloads;

namespace SetupWPF.Model.ErrorHandle
{
    public class ErrorHandler
    {
        private readonly OsInfo _osInfo;
        private readonly DeviceManager _deviceManager;
        private readonly CommandLineArgs _commandLineArgs;
        private readonly AppVersionManager _appVersionManager;
        private readonly MemoryInfoManager _memoryInfoManager;
        private readonly ProcessorInfoManager _processorInfoManager;

        public ErrorHandler()
        {
            _osInfo = App.Get<OsInfo>();
            _deviceManager = App.Get<DeviceManager>();
            _commandLineArgs = App.Get<CommandLineArgs>();
            _memoryInfoManager = App.Get<MemoryInfoManager>();
            _appVersionManager = App.Get<AppVersionManager>();
            _processorInfoManager = App.Get<ProcessorInfoManager>();
        }

        public string LogOnServer(Exception exception, bool isFatal, ExceptionSource? source = null)
        {
            string guid = Guid.NewGuid().ToString();

            try
            {
                string apiUrl = Payload.Data != null ? Payload.Data.DesktopApiUrl : ResourcesConfig.GetDesktopApiUrl();
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri($"{apiUrl}/api/exception/log"));
                httpWebRequest.ContentType = "application/json; charset=utf-8";
                httpWebRequest.Method = "POST";

                var exceptionLogItem = GetExceptionLogItem(exception, guid, isFatal, source);
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(exceptionLogItem.ToJson());
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                }
            }
            catch (System.Net.WebException exc)
            {
                Logger.LogError("[Sending error exception] " + exc.Message);
            }

            return guid;
        }

        private AddExceptionLogItem GetExceptionLogItem(Exception exception, string guid, bool isFatal, ExceptionSource? source)
        {
            var memoryData = _memoryInfoManager.GetMemoryStatus();
            var processorData = _processorInfoManager.GetProcessorInfo();
            var additionalData = new Dictionary<string, string>(processorData)
            {
                ["usedMemory"] = $"{memoryData.dwMemoryLoad}%",
                ["totalMemory"] = $"{(memoryData.ullTotalPhys / 1024 / 1024)}",
                ["exceptionCode"] = GetExceptionMessage(exception)
            };

            return new AddExceptionLogItem
            {
                Guid = guid,
                ExceptionSource = GetExceptionSource(source),
                OS = _osInfo.MajorMinorVersion,
                StackTrace = GetStackTrace(exception),
                Data = additionalData.ToJson(),
                IsFatal = isFatal,
                Version = ResourcesConfig.GetVersion(),
                BuildVersion = ResourcesConfig.GetBuildVersion(),
                DeviceId = _deviceManager.GetIdentifier()
            };
        }

        private int GetExceptionSource(ExceptionSource? source)
        {
            if (source.HasValue)
            {
                return (int)source.Value;
            }

            switch (_commandLineArgs.GetLaunchType())
            {
                case AppLaunchType.Remove:
                    return (int)ExceptionSource.ShortcutUninstall;
                case AppLaunchType.Install:
                    return _appVersionManager.IsUpgradeMode() ? (int)ExceptionSource.ManuallyUpdate : (int)ExceptionSource.ShortcutInstall;
                case AppLaunchType.InstallSilent:
                    return (int)ExceptionSource.ShortcutInstall;
                case AppLaunchType.UninstallQuiet:
                    return (int)ExceptionSource.ShortcutUninstall;
                case AppLaunchType.BackgroundUpdate:
                    return (int)ExceptionSource.BackgroundUpdate;
                default:
                    return (int)ExceptionSource.ShortcutInstall;
            }
        }

        private string GetExceptionMessage(Exception exception)
        {
            string message = exception.Message;
            if (exception.InnerException != null)
            {
                message = exception.InnerException.Message + ' ' + message;
            }

            try
            {
                return WebUtility.UrlEncode(message);
            }
            catch
            {
                return message.Replace('\"', '\'');
            }
        }

        private string GetStackTrace(Exception exception)
        {
            string stackTrace = exception.StackTrace;
            if (exception.InnerException != null)
            {
                stackTrace = exception.InnerException.StackTrace + stackTrace;
            }

            return WebUtility.UrlEncode(stackTrace);
        }
    }
}
