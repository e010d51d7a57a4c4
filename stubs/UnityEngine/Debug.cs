// Stand-in for UnityEngine.Debug (Unity engine): lines go to Host.Log.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Write(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Host.Write("Error: " + (message == null ? "Null" : message.ToString()));
        }

        // Nothing is drawn.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
