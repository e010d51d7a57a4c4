// Stand-in for the game's socket server (the one SocketClientController talks to), for running the
// game's scripts without it: a plain TCP server on loopback speaking SocketClient.Library.Client's
// format, one JSON object per line. It answers "Game"."Ping" and "Game"."LogPlayerData" (keeping the
// logged data) with Status true and anything else with Status false and a reason.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Servers
{
    public class SocketServer : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<StreamWriter> clients = new List<StreamWriter>();
        readonly List<string> logged = new List<string>();
        readonly List<string> requests = new List<string>();

        public int Port { get; private set; }

        /// <summary>The Data of every Game.LogPlayerData request, in the order received.</summary>
        public string[] Logged { get { lock (logged) return logged.ToArray(); } }

        /// <summary>"Service.Method" of every request received, in order.</summary>
        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        public void Start()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                    client.BaseStream.Dispose();
                clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Sends a message of the server's own to every connected client.</summary>
        public void Push(bool status, string message, string service, string method, object data)
        {
            lock (clients)
            {
                foreach (var client in clients)
                    Write(client, status, message, service, method, data);
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var tcp = listener.AcceptTcpClient();
                    var writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    lock (clients)
                        clients.Add(writer);
                    new Thread(() => Serve(tcp, writer)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        void Serve(TcpClient tcp, StreamWriter writer)
        {
            try
            {
                var reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                    Answer(writer, line);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            lock (clients)
                clients.Remove(writer);
            tcp.Close();
        }

        void Answer(StreamWriter writer, string line)
        {
            string service = null, method = null, data = null;
            try
            {
                var request = JsonDocument.Parse(line).RootElement;
                service = request.GetProperty("Service").GetString();
                method = request.GetProperty("Method").GetString();
                data = request.GetProperty("Data").GetString();
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
            {
                Write(writer, false, "Bad request: " + line, service, method, null);
                return;
            }
            lock (requests)
                requests.Add($"{service}.{method}");

            if (service == "Game" && method == "Ping")
            {
                Write(writer, true, "Pong", service, method, data);
            }
            else if (service == "Game" && method == "LogPlayerData")
            {
                int count;
                lock (logged)
                {
                    logged.Add(data);
                    count = logged.Count;
                }
                Write(writer, true, "Logged", service, method, count);
            }
            else
            {
                Write(writer, false, $"Unknown service method {service}.{method}", service, method, null);
            }
        }

        void Write(StreamWriter writer, bool status, string message, string service, string method, object data)
        {
            string line = JsonSerializer.Serialize(new { Status = status, Message = message, Service = service, Method = method, Data = data });
            try
            {
                lock (writer)
                    writer.WriteLine(line);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }
    }
}
