// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (Unity engine): input fed by the host (Host.SetKey/SetTouches/SetAxis).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        K = 107,
        M = 109,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304,
        LeftControl = 306,
        LeftAlt = 308
    }

    /// <summary>
    /// Unity's TouchPhase also has Stationary (2), which this stub lacks.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }

    // The setters are host calls: the host builds the touches it passes to Host.SetTouches.
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> held = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        internal static Touch[] pendingTouches = new Touch[0];
        private static Touch[] current = new Touch[0];
        internal static readonly Dictionary<string, float> pendingAxes = new Dictionary<string, float>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }

        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws an ArgumentException
        /// for an axis not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        // True on the first frame after the key was let go.
        public static bool GetKeyUp(KeyCode key)
        {
            return released.Contains(key);
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                pendingKeys.Add(key);
            }
            else
            {
                pendingKeys.Remove(key);
            }
        }

        internal static void NextFrame()
        {
            released = new HashSet<KeyCode>(held);
            released.ExceptWith(pendingKeys);
            held = new HashSet<KeyCode>(pendingKeys);
            current = pendingTouches;
            axes = new Dictionary<string, float>(pendingAxes);
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            held.Clear();
            released.Clear();
            pendingTouches = current = new Touch[0];
            pendingAxes.Clear();
            axes.Clear();
        }
    }
}
