using System;
using System.IO;
using System.Net;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.Logging;
using SetupWPF.Configuration;
using SetupWPF.Model.Payloads;

namespace SetupWPF.Analytics
{
    public class CollectorEvent : ICollector<CollectorEventDto>
    {
        static CollectorEvent()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
        
        private readonly string _apiHost;

        public CollectorEvent()
        {
            _apiHost = Payload.Data != null ? Payload.Data.CollectorApiUrl : ResourcesConfig.GetCollectorApiUrl();
        }
        
        public void Send(CollectorEventDto data)
        {
            try
            {
                if (_apiHost == null || data == null)
                {
                    return;
                }

                var json = data.ToJson();
                var uri = new Uri($"{_apiHost}/api/event");
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpWebRequest.ContentType = "application/json; charset=utf-8";
                httpWebRequest.Method = "POST";
                Logger.Log($"POST {uri} {json}");
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message);
            }
        }
    }
}
