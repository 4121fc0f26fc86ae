using System;
using System.Net;
using SetupWPF.Base.Logging;
using SetupWPF.Configuration;
using SetupWPF.Model.Localization;

namespace SetupWPF.Model.Validation
{
    /// <summary>
    /// Fails when the desktop API host does not answer.
    /// </summary>
    public class InternetConnectionValidator : ILaunchValidator
    {
        private const int TimeoutMs = 10000;

        private Action<string> _onError;

        public bool Validate()
        {
            if (IsHostReachable(ResourcesConfig.GetDesktopApiUrl()))
            {
                return true;
            }

            _onError?.Invoke(Localizer.Localize(LocalizationKeys.no_internet_connection));
            return false;
        }

        public void OnError(Action<string> callback)
        {
            _onError = callback;
        }

        private static bool IsHostReachable(string url)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
                request.Method = "GET";
                request.Timeout = TimeoutMs;
                request.ReadWriteTimeout = TimeoutMs;

                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException e) when (e.Response != null)
            {
                // The host answered (with an error status): the connection is there.
                e.Response.Dispose();
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError($"[InternetConnectionValidator] {url}: {e.Message}");
                return false;
            }
        }
    }
}
