/*
 * Sends newline-delimited JSON requests over one TCP socket and reads the responses back as lines.
 * StartClient, SendRequest and Close share sendLock, which guards socket, pending and closed, so a
 * request is either queued, sent or dropped, and no two sends overlap. Receiving runs as a chain
 * with one read outstanding at a time: Receive starts a read, and ReceiveCallback decodes the
 * bytes, passes each complete line to Deliver, then calls Receive again. A socket error or a
 * zero-byte read calls Close, which sets closed, so later requests are dropped.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using SocketClient.Library.Responses;

namespace SocketClient.Library
{
    /// <summary>
    /// TCP client of the game's socket server. Each message is one JSON object on one line (UTF-8,
    /// ending in '\n'): a request {"ClientId","Name","Service","Method","Data"} (Data a string), a
    /// response {"Status","Message","Service","Method","Data"} (Data any JSON value). Requests may be
    /// sent from any thread; those sent before StartClient go out once it connects, those after the
    /// connection closed are dropped. Responses reach the callback on the receiving thread, one at a
    /// time, in the order they arrive.
    /// </summary>
    public class Client
    {
        readonly object sendLock = new object();
        readonly List<byte[]> pending = new List<byte[]>();
        /// <summary>
        /// One decoder serves the whole stream, so a multi-byte UTF-8 character split across two
        /// reads stays whole: its first bytes wait inside the decoder until the rest arrive.
        /// </summary>
        readonly Decoder decoder = Encoding.UTF8.GetDecoder();
        Socket socket;
        bool closed;
        Action<SocketResponse> onResponse;

        public Client(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }
        public string Name { get; set; }

        public bool StartClient(string serverUrl, int serverPort, Action<SocketResponse> onResponse)
        {
            this.onResponse = onResponse;
            var connection = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                connection.Connect(serverUrl, serverPort);
            }
            catch (SocketException)
            {
                connection.Dispose();
                return false;
            }
            // Setting socket and flushing pending under the same lock keeps the queued requests
            // ahead of any request another thread sends once the connection is up.
            lock (sendLock)
            {
                socket = connection;
                foreach (var request in pending)
                    Send(request);
                pending.Clear();
            }
            Receive(new StateObject { workSocket = connection });
            return true;
        }

        public void SendRequest(string data, string method, string service)
        {
            string line = JsonSerializer.Serialize(new { ClientId = ID, Name, Service = service, Method = method, Data = data });
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            lock (sendLock)
            {
                if (closed)
                    return;
                if (socket == null)
                    pending.Add(bytes);
                else
                    Send(bytes);
            }
        }

        void Send(byte[] bytes)
        {
            try
            {
                socket.Send(bytes);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Close();
            }
        }

        void Close()
        {
            lock (sendLock)
            {
                closed = true;
                socket.Close();
            }
        }

        void Receive(StateObject state)
        {
            try
            {
                state.workSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReceiveCallback, state);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Close();
            }
        }

        void ReceiveCallback(IAsyncResult result)
        {
            var state = (StateObject)result.AsyncState;
            int read;
            try
            {
                read = state.workSocket.EndReceive(result);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                read = 0;
            }
            // The server closing the connection reads as zero bytes, and a failed read is handled
            // the same way.
            if (read == 0)
            {
                Close();
                return;
            }

            // UTF-8 never yields more chars than it has bytes, so an array of BufferSize chars
            // holds the output of any single read.
            var chars = new char[StateObject.BufferSize];
            state.sb.Append(chars, 0, decoder.GetChars(state.buffer, 0, read, chars, 0));
            string text = state.sb.ToString();
            int start = 0, end;
            // For buffered text "A\nB\nC", this loop delivers "A" and "B" and leaves start at 4.
            // The remaining "C" stays in sb until its newline arrives, and empty lines (end ==
            // start) are skipped.
            while ((end = text.IndexOf('\n', start)) >= 0)
            {
                if (end > start)
                    Deliver(text.Substring(start, end - start));
                start = end + 1;
            }
            state.sb.Remove(0, start);
            Receive(state);
        }

        void Deliver(string line)
        {
            SocketResponse response = null;
            try
            {
                response = JsonSerializer.Deserialize<SocketResponse>(line);
            }
            catch (JsonException)
            {
            }
            try
            {
                // A line that can't be read as a SocketResponse still reaches the handler, as a
                // failed response that carries the raw text.
                onResponse(response ?? new SocketResponse { Status = false, Message = "Unreadable response: " + line });
            }
            catch (Exception e)
            {
                // The receiving thread must live on; a failing handler is reported, not fatal.
                Console.Error.WriteLine($"SocketClient: response handler failed: {e}");
            }
        }
    }
}
