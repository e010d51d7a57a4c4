// Stand-in for the game's time server (the one PingServerTimeCheck asks), on loopback, plus the
// tiny HTTP/1.1 server that it and ImageServer share. For running the game's scripts without it.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    /// <summary>
    /// Answers each GET on 127.0.0.1 at a port the OS picks, one request per connection.
    /// </summary>
    public abstract class LoopbackHttpServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public string Url { get; private set; }

        protected LoopbackHttpServer()
        {
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        /// <summary>The status code (200 or 404), content type and body for a request path.</summary>
        protected abstract Tuple<int, string, byte[]> Answer(string method, string path);

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 5000;
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = reader.ReadLine();
                    if (requestLine == null)
                    {
                        return;
                    }
                    // Headers are read and ignored; a GET has no body.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    var parts = requestLine.Split(' ');
                    var path = parts.Length > 1 ? parts[1].Split('?')[0] : "/";
                    var answer = Answer(parts[0], path);
                    var head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                        answer.Item1, answer.Item1 == 200 ? "OK" : "Not Found", answer.Item2, answer.Item3.Length);
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(answer.Item3, 0, answer.Item3.Length);
                }
                catch (IOException)
                {
                }
            }
        }

        protected static Tuple<int, string, byte[]> NotFound()
        {
            return Tuple.Create(404, "text/plain", Encoding.ASCII.GetBytes("Not Found"));
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// Answers GET /Service/Ping/Get with its own current UTC time as a quoted JSON string, without
    /// a zone suffix, since PingServerTimeCheck strips the quotes, parses it as is and compares it
    /// with the device's UTC time. A test may supply its own reply body instead.
    /// </summary>
    public class TimeServer : LoopbackHttpServer
    {
        private readonly Func<string> body;

        public TimeServer(Func<string> body = null)
        {
            this.body = body ?? (() => Reply(DateTime.UtcNow));
        }

        /// <summary>The reply for a UTC time, e.g. "2024-05-01T12:30:00.0000000" with its quotes.</summary>
        public static string Reply(DateTime utc)
        {
            return "\"" + utc.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "\"";
        }

        protected override Tuple<int, string, byte[]> Answer(string method, string path)
        {
            if (method != "GET" || path != "/Service/Ping/Get")
            {
                return NotFound();
            }
            return Tuple.Create(200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body()));
        }
    }
}
