/*
 * Generic command that sends one synchronous HTTP request to the desktop API, deserializes the
 * body into TResponse and passes it to the result callback. Callers set callbacks with the
 * chainable OnResult and OnError, and may change Method, ContentType and Query, before calling
 * Execute. On any exception the error callback gets a message containing the URL, the log gets the
 * exception, and the result callback gets null. A registered result callback is therefore invoked
 * on failure as well as on success.
 */
using System;
using System.IO;
using System.Net;
using SetupWPF.Base.Extensions;
using SetupWPF.Configuration;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Base.LoC;

namespace SetupWPF.Model.Commands
{
    public class DesktopApiCmd<TResponse> : ICommand, IResponse<TResponse> where TResponse : class 
    {
        public string ContentType = "json";
        public string Method = "GET";
        public readonly string ApiHost;
        public readonly string Path;
        /// <summary>
        /// Appended directly after Path with no separator, so it must carry its own leading '?', as
        /// in Path api/games/5 with Query ?a=1.
        /// </summary>
        public string Query;
        
        private Action<string> _onError;
        private Action<TResponse> _onResult;
        /// <summary>
        /// Request timeout in milliseconds: 15000 unless the constructor is given another value.
        /// </summary>
        private int TimeoutLimit;
        
        
        public DesktopApiCmd(string path, int timeout = 15000)
        {
            Path = path;
            ApiHost = ResourcesConfig.GetDesktopApiUrl();
            TimeoutLimit = timeout;
        }

        public void Execute()
        {
            try
            {
                var data = Request();
                var response = data.DeserializeTo<TResponse>();
                OnResponse(response);
            }
            catch (Exception e)
            {
                _onError?.Invoke(ApiHost + "/" + Path + ", error: " + e.Message + ", stacktrace:" + e.StackTrace);
                Logger.LogError($"[DesktopApiCmd Execute] {e}");
                OnResponse(null);
            }
        }

        public DesktopApiCmd<TResponse> OnError(Action<string> callback)
        {
            _onError = callback;
            return this;
        }

        public void OnResponse(TResponse response)
        {
            if (_onResult == null)
            {
                return;
            }

            _onResult(response);
        }

        public DesktopApiCmd<TResponse> OnResult(Action<TResponse> callback)
        {
            _onResult = callback;
            return this;
        }

        private string Request()
        {
            // This sets the process-wide protocol list for every later request, not just this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                   SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var request =
                (HttpWebRequest) WebRequest.Create(new Uri(Query != null
                    ? $"{ApiHost}/{Path}{Query}"
                    : $"{ApiHost}/{Path}"));

            request.Timeout = TimeoutLimit;

            request.ContentType = ContentType;
            request.Headers.Add("platform", "windows");
            request.Headers.Add("arch", App.Get<OsInfo>().CpuArch); 
            request.Headers.Add("osVersion", App.Get<OsInfo>().MajorMinorVersion);
            request.Headers.Add("playhid", App.Get<DeviceManager>().GetIdentifier());
            request.Method = Method;

            // GetResponse throws on a timeout or an HTTP error status, and Execute turns that into
            // the error path.
            using (var response = (HttpWebResponse) request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
