// Stand-in for the Unity engine's Application, Screen, SleepTimeout, SystemInfo and Resources: device facts the host sets.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
        AutoRotation = 5
    }

    // The setters are host calls (Host.Reset, tests).
    public static class Application
    {
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
    }

    public static class Screen
    {
        private static ScreenOrientation orientationValue = ScreenOrientation.Portrait;

        // The width and height setters are host calls (Host.Reset, tests).
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { private get; set; }

        // Turning to landscape or portrait swaps width and height when needed; AutoRotation keeps them.
        public static ScreenOrientation orientation
        {
            get { return orientationValue; }
            set
            {
                orientationValue = value;
                if (value == ScreenOrientation.LandscapeLeft && height > width || value == ScreenOrientation.Portrait && width > height)
                {
                    int w = width;
                    width = height;
                    height = w;
                }
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        // Stable for this machine and user.
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(
            SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
    }

    public static class Resources
    {
        // Nothing is loaded, so nothing is unloaded; done on the next frame.
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Loop.pendingLoads.Add(() => op.done = true);
            return op;
        }
    }
}
