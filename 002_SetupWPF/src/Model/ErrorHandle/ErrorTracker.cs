/*
 * Uploads one Error report as a multipart form POST, with the log file attached, and blocks until
 * the service answers. Any exception while building or sending the request is logged and
 * swallowed, and the report's Guid is returned either way.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SetupWPF.Base.Logging;
using SetupWPF.Configuration;

namespace SetupWPF.Model.ErrorHandle
{
    public class ErrorTracker
    {
        public string Track(Error error)
        {
            try
            {
                // The log stream is attached as a text/plain file part named Log.txt under the
                // form field File.
                var streamContent = new StreamContent(Logger.LogFileStream());
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
                
                // Some form names differ from the property names: Guid is sent as Id and Data as
                // ExtraData. IsFatal, Platform and ExceptionSource are sent as their ToString
                // text.
                var errorTrackingMultiPartForm = new MultipartFormDataContent(){
                    { new StringContent(error.Guid), "Id" },
                    { new StringContent(error.ErrorCode), "ErrorCode" },
                    { new StringContent(error.IsFatal.ToString()), "IsFatal" },
                    { new StringContent(error.Os), "Os" },
                    { new StringContent(error.Platform.ToString()), "Platform" },
                    { new StringContent(error.ExceptionSource.ToString()), "ExceptionSource" },
                    { new StringContent(error.Version), "Version" },
                    { new StringContent(error.BuildVersion), "BuildVersion" },
                    { new StringContent(error.DeviceId), "DeviceId" },
                    { new StringContent(error.StackTrace), "StackTrace" },
                    
                    { new StringContent(error.Data), "ExtraData" },
                    { streamContent, "File", "Log.txt" }
                };

                var errorTrackingServiceUri = new Uri(
                    $"{ResourcesConfig.GetErrorTrackingServiceUrl()}/api/error/form/track");

                Logger.Log($"[ErrorTracking] Service URL: {errorTrackingServiceUri}");

                using (var request = new HttpRequestMessage(HttpMethod.Post, errorTrackingServiceUri))
                {
                    request.Content = errorTrackingMultiPartForm;

                    using (var client = new HttpClient())
                    {
                        // Task.Run with .Result waits synchronously for the reply. The response is
                        // disposed without its status being read, so only thrown exceptions reach
                        // the catch.
                        Task.Run(() => client.SendAsync(request)).Result.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(
                    $"[ErrorTrackingApi] Unable to send error {error.Guid} because: {exception.Message} {exception.StackTrace}. Inner exception: {exception.InnerException?.Message} {exception.InnerException?.StackTrace}");
            }
            
            // Returned even when sending failed, so callers always get an id.
            return error.Guid;
        }
    }
}
