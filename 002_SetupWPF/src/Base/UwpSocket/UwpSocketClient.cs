/*
 * TCP client that connects to an endpoint set by Init, so Init must run before Start. A background
 * thread retries the connection every five seconds and then reads framed messages, each an 8-byte
 * length followed by UTF-16 JSON. Each message is decoded into a UwpMessage and raised through
 * MessageReceived. When a read fails or the peer disconnects, the socket is closed, _socket is
 * cleared and a new thread starts reconnecting. Send uses the same _socket from any thread and
 * silently drops messages while no connection exists.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.UwpSocket
{
    public class UwpSocketClient
    {
        private IPAddress _address;
        private int _port;
        private Socket _socket;

        /// <summary>
        /// Raised on the listener thread, not the UI thread, so handlers that touch the UI must
        /// marshal.
        /// </summary>
        public event Action<UwpMessage> MessageReceived;

        public void Init(string address, int port)
        {
            // IPAddress.Parse accepts only literal IP text and throws for host names.
            _address = IPAddress.Parse(address);
            _port = port;
        }

        public void Send<T>(int typeId, T data)
        {
            if (_socket == null)
            {
                return;
            }

            // The data is serialised twice: for example a progress DTO becomes a JSON string
            // stored in Message, and the envelope is serialised around it.
            var msg = JsonConvert.SerializeObject(new UwpMessage {TypeId = typeId, Message = JsonConvert.SerializeObject(data)});
            // UTF-16 little-endian, two bytes per character; Listen decodes with the same
            // encoding.
            var sendBytes = Encoding.Unicode.GetBytes(msg);

            SendToClient(_socket, sendBytes);
        }

        public void Start()
        {
            // As a background thread it does not keep the process alive on exit.
            var thread = new Thread(WrapperThread)
            {
                IsBackground = true
            };

            thread.Start();
        }

        private void Close(Socket socket)
        {
            try
            {
                // Shutdown can throw when the peer has already gone; the error is logged and
                // cleanup continues.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e)
            {
                Logger.LogError($"[Close] {e.Message}");
            }
            finally
            {
                // Closed and forgotten even when the peer has gone, so the new thread connects again.
                socket.Close();
                socket.Dispose();
                _socket = null;
                Start();
            }
        }

        private Socket Connect()
        {
            var ipPoint = new IPEndPoint(_address, _port);
            var socket = new Socket(ipPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(ipPoint);
            }
            catch
            {
                // The unconnected socket is closed before rethrowing so its handle is released.
                socket.Close();
                throw;
            }
            return socket;
        }

        private void Listen()
        {
            while (true)
            {
                // The length prefix is read as an Int64 in the machine's byte order through
                // BitConverter.
                var lenBytes = new byte[8];

                try
                {
                    // The length may come in pieces; no bytes means the peer closed the connection.
                    for (var received = 0; received < lenBytes.Length;)
                    {
                        var count = _socket.Receive(lenBytes, received, lenBytes.Length - received, SocketFlags.None);
                        if (count == 0)
                        {
                            throw new SocketException((int)SocketError.ConnectionReset);
                        }

                        received += count;
                    }
                }
                catch (Exception e)
                {
                    Logger.LogWarn($"WrapperSocketClient: {e.Message} {e.StackTrace}");
                    break;
                }

                try
                {
                    var len = BitConverter.ToInt64(lenBytes, 0);
                    if (len == 0)
                    {
                        // A zero length carries no body; the loop goes straight to the next
                        // prefix.
                        continue;
                    }

                    // The bound keeps the later int casts and the buffer size within range.
                    if (len < 0 || len > int.MaxValue)
                    {
                        Logger.LogError($"WrapperSocketClient: invalid message length {len}");
                        break;
                    }

                    byte[] data;

                    using (var stream = new MemoryStream())
                    {
                        var buffer = new byte[4096];
                        long bytes = 0;

                        while (bytes < len)
                        {
                            // Reads at most the bytes still owed so the next frame is not
                            // consumed; for example, len 10000 is read as 4096, 4096 and then 1808
                            // bytes.
                            var count = _socket.Receive(buffer, 0, (int)Math.Min(buffer.Length, len - bytes), SocketFlags.None);
                            if (count == 0)
                            {
                                throw new SocketException((int)SocketError.ConnectionReset);
                            }

                            stream.Write(buffer, 0, count);
                            bytes += count;
                        }

                        data = stream.ToArray();
                    }

                    var message = Encoding.Unicode.GetString(data, 0, data.Length);

                    // The raw JSON is logged before parsing, so malformed messages still appear in
                    // the log.
                    Logger.Log(message);
                    var msg = JsonConvert.DeserializeObject<UwpMessage>(message);
                    MessageReceived?.Invoke(msg);
                }
                catch (Exception e)
                {
                    Logger.LogError($"WrapperSocketClient: {e.Message} {e.StackTrace}");
                    // Any decode or handler error ends the loop, which leads WrapperThread to
                    // close the socket and reconnect.
                    break;
                }
            }
        }

        private void SendToClient(Socket client, byte[] data)
        {
            // For example, a 20-byte payload goes out as 28 bytes: the 8-byte length followed by
            // the data.
            var lengthPrefix = BitConverter.GetBytes((long)data.Length);
            var message = new byte[data.Length + lengthPrefix.Length];
            lengthPrefix.CopyTo(message, 0);
            data.CopyTo(message, lengthPrefix.Length);

            try
            {
                client.Send(message);

                Logger.Log($"WrapperSocketClient done {message.Length}");
            }
            catch (Exception e)
            {
                Logger.LogError($"WrapperSocketClient: {e.Message} {e.StackTrace}");
                // The listener thread sees the closed socket, closes it and connects again.
                client.Close();
            }
        }

        private Socket WaitForConnect()
        {
            while (_socket == null)
            {
                try
                {
                    // Connection failures are swallowed and the loop simply tries again.
                    _socket = Connect();
                }
                catch (Exception)
                {
                    // ignored
                }

                // The sleep runs after a successful connect too, so WaitForConnect always returns
                // at least five seconds after it starts.
                Thread.Sleep(5000);
            }

            return _socket;
        }

        /// <summary>
        /// One connection lifetime: wait for a connection, read until failure, then Close starts
        /// the next lifetime.
        /// </summary>
        private void WrapperThread()
        {
            _socket = WaitForConnect();
            Listen();
            Close(_socket);
        }
    }
}
