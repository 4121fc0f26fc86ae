using System;
using System.IO;
using System.Net;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.Logging;

namespace SetupWPF.Analytics
{
    // POSTs a JSON body and drops the answer, as CollectorEvent does; errors are logged, never thrown.
    internal static class JsonPost
    {
        public static void Send(string apiHost, string path, object data)
        {
            try
            {
                if (string.IsNullOrEmpty(apiHost) || data == null)
                {
                    return;
                }

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var json = data.ToJson();
                var uri = new Uri($"{apiHost}/{path}");
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpWebRequest.ContentType = "application/json; charset=utf-8";
                httpWebRequest.Method = "POST";
                Logger.Log($"POST {uri} {json}");
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                using (httpWebRequest.GetResponse())
                {
                }
            }
            catch (Exception e)
            {
                Logger.LogError($"[POST {path}] {e.Message}");
            }
        }
    }
}
