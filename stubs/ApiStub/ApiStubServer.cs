// ApiStub stands in, on 127.0.0.1, for the servers SetupWPF talks to and that cannot be reached here:
// the desktop API (api/release, {version}/{lang}/installer, api/games, api/tracker/sourcetype, api/exception/log,
// api/installer/log), the collector (api/event, api/ga/event), the error tracking service (api/error/form/track)
// and the CDN serving the bundles (files/{name}). GET answers come only from the data dir; every request is
// recorded (Received, and for POSTs a file under <dataDir>/received).
//
// Data dir:
//   releases.json                      [ { "version", "buildVersion", "relevantVersion", "updateType", "link", "size" }, ... ]
//                                      a "link" that is not an absolute URL names a file under files/ ({base}/files/{link})
//   installer/{version}/{lang}.json    Scene JSON for GET {version}/{lang}/installer
//   games/{id}.json                    GET api/games/{id}
//   tracker/sourcetype.json            GET api/tracker/sourcetype
//   files/{name}                       GET files/{name}
//   received/                          written by the stub: {nnnn}-{route}.json per POST, {nnnn}-{field}-{fileName} per attached file
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiStub
{
    public class ReceivedFile
    {
        public string FileName;
        public string ContentType;
        public byte[] Content;
        public string SavedAs;
    }

    public class ReceivedRequest
    {
        public int Number;
        public string Method;
        public string Path;
        public string Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Dictionary<string, ReceivedFile> Files = new Dictionary<string, ReceivedFile>();
        public int StatusCode;

        public JToken BodyJson() => string.IsNullOrEmpty(Body) ? null : JToken.Parse(Body);
    }

    public sealed class ApiStubServer : IDisposable
    {
        private readonly List<ReceivedRequest> _received = new List<ReceivedRequest>();
        private HttpListener _listener;
        private Thread _thread;

        public string DataDir { get; }
        public int Port { get; private set; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        public ApiStubServer(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir).TrimEnd(Path.DirectorySeparatorChar);
        }

        // Every request received so far, in order.
        public IList<ReceivedRequest> Received
        {
            get { lock (_received) return _received.ToList(); }
        }

        // The requests received on one path, e.g. "api/event".
        public IList<ReceivedRequest> ReceivedAt(string path)
        {
            return Received.Where(r => r.Path == path.Trim('/')).ToList();
        }

        // Listens on 127.0.0.1:port; port 0 picks a free one.
        public ApiStubServer Start(int port = 0)
        {
            for (var attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add(BaseUrl + "/");
                try
                {
                    listener.Start();
                    _listener = listener;
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    listener.Close();
                }
            }

            _thread = new Thread(Listen) { IsBackground = true, Name = "ApiStub" };
            _thread.Start();
            return this;
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null)
            {
                return;
            }

            listener.Stop();
            listener.Close();
            _thread?.Join(2000);
        }

        public void Dispose() => Stop();

        private static int FreePort()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    var listener = _listener;
                    if (listener == null)
                    {
                        return;
                    }

                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var received = new ReceivedRequest
            {
                Method = request.HttpMethod,
                Path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/'),
                Query = request.Url.Query
            };
            foreach (var name in request.Headers.AllKeys)
            {
                received.Headers[name] = request.Headers[name];
            }

            try
            {
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }

                lock (_received)
                {
                    received.Number = _received.Count + 1;
                    _received.Add(received);
                }

                var segments = received.Path.Split('/');
                if (request.HttpMethod == "POST")
                {
                    HandlePost(received, request.ContentType, body, response);
                }
                else if (request.HttpMethod == "GET")
                {
                    HandleGet(segments, response);
                }
                else
                {
                    response.StatusCode = 405;
                }
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                Write(response, "text/plain", Encoding.UTF8.GetBytes(e.ToString()));
            }
            finally
            {
                received.StatusCode = response.StatusCode;
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        private void HandleGet(string[] s, HttpListenerResponse response)
        {
            if (s.Length == 5 && s[0] == "api" && s[1] == "release" && s[2] == "latest")
            {
                WriteRelease(FindLatestRelease(s[3], s[4]), response);
            }
            else if (s.Length == 4 && s[0] == "api" && s[1] == "release")
            {
                WriteRelease(FindRelease(s[2], s[3]), response);
            }
            else if (s.Length == 3 && s[0] == "api" && s[1] == "games")
            {
                WriteDataFile(response, "application/json", "games", s[2] + ".json");
            }
            else if (s.Length == 3 && s[0] == "api" && s[1] == "tracker" && s[2] == "sourcetype")
            {
                WriteDataFile(response, "application/json", "tracker", "sourcetype.json");
            }
            else if (s.Length == 2 && s[0] == "files")
            {
                WriteDataFile(response, "application/octet-stream", "files", s[1]);
            }
            else if (s.Length == 3 && s[2] == "installer")
            {
                WriteDataFile(response, "application/json", "installer", s[0], s[1] + ".json");
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private void HandlePost(ReceivedRequest received, string contentType, byte[] body, HttpListenerResponse response)
        {
            switch (received.Path)
            {
                case "api/event":
                case "api/ga/event":
                case "api/installer/log":
                case "api/exception/log":
                    received.Body = Encoding.UTF8.GetString(body);
                    Save(received);
                    response.StatusCode = 200;
                    break;
                case "api/error/form/track":
                    ReadMultipart(received, contentType, body);
                    Save(received);
                    if (received.Form.TryGetValue("Id", out var id) && Guid.TryParse(id, out _))
                    {
                        // recorded before the body goes out, as the client may read the entry once it has the answer
                        received.StatusCode = 200;
                        Write(response, "application/json", Encoding.UTF8.GetBytes(JsonConvert.ToString(id)));
                    }
                    else
                    {
                        response.StatusCode = 400;
                    }
                    break;
                default:
                    response.StatusCode = 404;
                    break;
            }
        }

        private JObject[] ReadReleases()
        {
            var file = Path.Combine(DataDir, "releases.json");
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).OfType<JObject>().ToArray() : new JObject[0];
        }

        private JObject FindRelease(string version, string buildVersion)
        {
            return ReadReleases().FirstOrDefault(r =>
                (string)r["version"] == version && (string)r["buildVersion"] == buildVersion);
        }

        // The newest release held, asked for by a known installed release.
        private JObject FindLatestRelease(string version, string buildVersion)
        {
            var releases = ReadReleases();
            if (!releases.Any(r => (string)r["version"] == version && (string)r["buildVersion"] == buildVersion))
            {
                return null;
            }

            return releases
                .OrderBy(r => ParseVersion((string)r["version"]))
                .ThenBy(r => ParseVersion((string)r["buildVersion"]))
                .Last();
        }

        private static Version ParseVersion(string value)
        {
            return Version.TryParse(value, out var version) ? version : new Version(0, 0);
        }

        private void WriteRelease(JObject release, HttpListenerResponse response)
        {
            if (release == null)
            {
                response.StatusCode = 404;
                return;
            }

            release = (JObject)release.DeepClone();
            var link = (string)release["link"];
            if (!string.IsNullOrEmpty(link) && !Uri.IsWellFormedUriString(link, UriKind.Absolute))
            {
                release["link"] = $"{BaseUrl}/files/{Uri.EscapeDataString(link)}";
            }

            Write(response, "application/json", Encoding.UTF8.GetBytes(release.ToString(Formatting.None)));
        }

        private void WriteDataFile(HttpListenerResponse response, string contentType, params string[] parts)
        {
            var file = Path.GetFullPath(Path.Combine(new[] { DataDir }.Concat(parts).ToArray()));
            if (!file.StartsWith(DataDir + Path.DirectorySeparatorChar) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }

            response.StatusCode = 200;
            response.ContentType = contentType;
            using (var stream = File.OpenRead(file))
            {
                response.ContentLength64 = stream.Length;
                stream.CopyTo(response.OutputStream);
            }
        }

        private static void Write(HttpListenerResponse response, string contentType, byte[] content)
        {
            response.StatusCode = 200;
            response.ContentType = contentType;
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
        }

        // multipart/form-data: text parts go to Form, parts with a file name to Files.
        private static void ReadMultipart(ReceivedRequest received, string contentType, byte[] body)
        {
            var boundaryParam = (contentType ?? "").Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
            if (boundaryParam == null)
            {
                return;
            }

            var delimiter = Encoding.ASCII.GetBytes("--" + boundaryParam.Substring("boundary=".Length).Trim('"'));
            var position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                var start = position + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                {
                    break;
                }

                start += 2; // CRLF after the delimiter
                var next = IndexOf(body, delimiter, start);
                if (next < 0)
                {
                    break;
                }

                var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headersEnd < 0 || headersEnd > next)
                {
                    break;
                }

                var headers = Encoding.UTF8.GetString(body, start, headersEnd - start).Split(new[] { "\r\n" }, StringSplitOptions.None);
                var contentStart = headersEnd + 4;
                var content = new byte[Math.Max(0, next - 2 - contentStart)]; // CRLF before the delimiter
                Array.Copy(body, contentStart, content, 0, content.Length);

                string name = null, fileName = null, partType = null;
                foreach (var header in headers)
                {
                    if (header.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    {
                        name = DispositionParameter(header, "name");
                        fileName = DispositionParameter(header, "filename");
                    }
                    else if (header.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                    {
                        partType = header.Substring("Content-Type:".Length).Trim();
                    }
                }

                if (name != null)
                {
                    if (fileName != null)
                    {
                        received.Files[name] = new ReceivedFile { FileName = fileName, ContentType = partType, Content = content };
                    }
                    else
                    {
                        received.Form[name] = Encoding.UTF8.GetString(content);
                    }
                }

                position = next;
            }
        }

        private static string DispositionParameter(string header, string parameter)
        {
            foreach (var part in header.Split(';').Skip(1).Select(p => p.Trim()))
            {
                if (part.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(parameter.Length + 1).Trim('"');
                }
            }

            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }

                if (j == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        // Writes a received POST (and its attached files) under <dataDir>/received.
        private void Save(ReceivedRequest received)
        {
            var dir = Path.Combine(DataDir, "received");
            Directory.CreateDirectory(dir);
            var prefix = $"{received.Number:D4}";

            foreach (var file in received.Files)
            {
                var name = $"{prefix}-{file.Key}-{Path.GetFileName(file.Value.FileName)}";
                File.WriteAllBytes(Path.Combine(dir, name), file.Value.Content);
                file.Value.SavedAs = name;
            }

            JToken body = null;
            if (!string.IsNullOrEmpty(received.Body))
            {
                try
                {
                    body = JToken.Parse(received.Body);
                }
                catch (JsonException)
                {
                    body = received.Body;
                }
            }

            var record = new JObject
            {
                ["method"] = received.Method,
                ["path"] = received.Path,
                ["query"] = received.Query,
                ["headers"] = JObject.FromObject(received.Headers),
                ["body"] = body,
                ["form"] = JObject.FromObject(received.Form),
                ["files"] = new JObject(received.Files.Select(f => new JProperty(f.Key, new JObject
                {
                    ["fileName"] = f.Value.FileName,
                    ["contentType"] = f.Value.ContentType,
                    ["savedAs"] = f.Value.SavedAs
                })))
            };
            File.WriteAllText(Path.Combine(dir, $"{prefix}-{received.Path.Replace('/', '-')}.json"), record.ToString());
        }
    }

    public static class Program
    {
        // mono ApiStub.exe <port> <dataDir>: serves until killed (port 0 picks a free one).
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: ApiStub.exe <port> <dataDir>");
                return 2;
            }

            var server = new ApiStubServer(args[1]).Start(port);
            Console.WriteLine(server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
