// Stand-in for UnityEngine.Time (Unity engine): frame time set by the host's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        // Scaled; inside FixedUpdate it is the fixed step (0.02).
        public static float deltaTime { get; internal set; }

        // Scaled seconds at the start of this frame.
        public static float time { get { return (float)Loop.time; } }

        public static float timeScale { get; set; } = 1f;
    }
}
