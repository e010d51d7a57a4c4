// Stand-in host for the Unity engine: the calls with which the example and the tests play Unity's part.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Every public member is a host call.
    public static class Host
    {
        // Every Debug.Log/LogError line and engine notice, in order.
        public static readonly List<string> Log = new List<string>();

        // Also print every Log line to the console.
        public static bool Echo;

        // Raised by Reset, after the engine's own state is cleared, for stand-ins that keep statics.
        internal static event Action OnReset;

        // Destroys every object without messages; clears scenes, builders, pending loads, coroutines,
        // time, input, screen and application settings and the log; PlayerPrefs are emptied and read
        // back from prefsFolder (null: a fresh temporary folder).
        public static void Reset(string prefsFolder = null)
        {
            Loop.Reset();
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Input.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.sleepTimeout = 0;
            Application.isEditor = false;
            Application.isPlaying = true;
            Application.platform = RuntimePlatform.Android;
            Random.Reset();
            Log.Clear();
            PlayerPrefs.Load(prefsFolder);
            OnReset?.Invoke();
        }

        // A scene that SceneManager can load: build creates the objects the scene file would hold.
        public static void RegisterScene(string name, Action build)
        {
            Loop.builders[name] = build;
        }

        // Makes an object an asset, as a prefab is: no scene load destroys it (only Reset does). Keep
        // it inactive, or under an inactive root, so that it gets no messages, like a prefab.
        public static void MakeAsset(GameObject go)
        {
            Loop.SetScene(go, Loop.AssetScene);
        }

        // Loads a scene at once (Single), e.g. the game's first scene.
        public static void LoadFirstScene(string name)
        {
            Loop.LoadNow(name, LoadSceneMode.Single);
        }

        public static void RunFrames(int count = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Loop.RunFrame(deltaTime);
            }
        }

        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
        {
            RunFrames((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
        }

        // Input takes effect from the next frame and stays until changed: a held key reads
        // GetKey true every frame and GetKeyUp true on the first frame after its release; a touch
        // list (empty: no touches) is reported every frame until replaced.
        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.pendingTouches = (Touch[])touches.Clone();
        }

        public static void SetAxis(string name, float value)
        {
            Input.pendingAxes[name] = value;
        }

        // Plays the physics engine: a Collision with one ContactPoint goes to every component of
        // the receiver (message OnCollisionEnter, OnCollisionStay or OnCollisionExit).
        public static void Collide(GameObject receiver, GameObject other, Vector3 point, Vector3 normal, Vector3 relativeVelocity, string message = "OnCollisionEnter")
        {
            var contact = new ContactPoint
            {
                point = point,
                normal = normal,
                thisCollider = receiver.GetComponent<Collider>(),
                otherCollider = other.GetComponent<Collider>()
            };
            var collision = new Collision { contacts = new[] { contact }, relativeVelocity = relativeVelocity };
            SendToAll(receiver, message, collision);
        }

        // OnTriggerEnter, OnTriggerStay or OnTriggerExit with the other object's Collider.
        public static void Trigger(GameObject receiver, GameObject other, string message = "OnTriggerEnter")
        {
            SendToAll(receiver, message, other.GetComponent<Collider>());
        }

        // OnApplicationFocus(hasFocus) to every component of every active object.
        public static void Focus(bool hasFocus)
        {
            Loop.Broadcast("OnApplicationFocus", true, hasFocus, true);
        }

        private static void SendToAll(GameObject receiver, string message, object argument)
        {
            if (receiver == null || !receiver.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in receiver.components.ToArray())
            {
                if (!c.destroyed)
                {
                    Loop.Send(c, message, argument, true);
                }
            }
        }

        // Network callbacks log from other threads.
        internal static void Write(string line)
        {
            lock (Log)
            {
                Log.Add(line);
            }
            if (Echo)
            {
                Console.WriteLine(line);
            }
        }
    }
}
