namespace SocketClient.Library.Responses
{
    /// <summary>
    /// One message from the game's socket server: whether the request worked, a message (the reason
    /// when it did not), the service and method it answers, and the data it carries.
    /// </summary>
    public class SocketResponse
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string Service { get; set; }
        public string Method { get; set; }
        public object Data { get; set; }
    }
}
