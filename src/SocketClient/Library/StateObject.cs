using System.Net.Sockets;
using System.Text;
namespace SocketClient.Library
{
    /// <summary>
    /// Per-socket state for asynchronous reads: the socket, a 256-byte receive buffer, and a
    /// builder that collects the received text.
    /// </summary>
    public class StateObject
    {
        // Client  socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder();

        public StateObject()
        { }

    }
}
