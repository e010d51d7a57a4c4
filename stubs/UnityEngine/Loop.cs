// Stand-in for the Unity engine's player loop: messages, frames, fixed steps, destruction and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Loop
    {
        /// <summary>
        /// This is a constant here, while in Unity the fixed step is the settable
        /// Time.fixedDeltaTime, whose default is 0.02.
        /// </summary>
        internal const float FixedStep = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> loadedScenes = new List<string>();
        internal static readonly List<Action> pendingLoads = new List<Action>();
        internal static string activeScene, buildScene;
        // Prefabs and other assets belong to no scene, so no scene load or unload destroys them.
        internal const string AssetScene = "<asset>";
        internal static double time, fixedAccumulator;
        internal static int frame, suspend;
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static string CurrentScene { get { return buildScene ?? activeScene; } }

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            builders.Clear();
            loadedScenes.Clear();
            pendingLoads.Clear();
            activeScene = buildScene = null;
            time = fixedAccumulator = 0;
            frame = suspend = 0;
        }

        internal static void SetScene(GameObject go, string scene)
        {
            go.scene = scene;
            go.transform.children.ForEach(c => SetScene(c.go, scene));
        }

        private static bool IsEnabled(Component c)
        {
            return !(c is Behaviour b) || b.enabledValue;
        }

        // Brings messages up to date with the object's state: Awake once active, OnEnable/OnDisable
        // as it turns on and off; children follow.
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (suspend > 0 || go.destroyed)
            {
                return;
            }
            foreach (Component c in only != null ? new[] { only } : go.components.ToArray())
            {
                if (c.destroyed)
                {
                    continue;
                }
                if (go.activeInHierarchy && !c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                if (go.activeInHierarchy && IsEnabled(c) && !c.live && !c.destroyed)
                {
                    c.live = true;
                    Send(c, "OnEnable");
                }
                else if ((!go.activeInHierarchy || !IsEnabled(c)) && c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                }
            }
            if (only != null)
            {
                return;
            }
            if (!go.activeInHierarchy)
            {
                coroutines.ForEach(co => { if (co.owner.go == go) co.done = true; });
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.go);
            }
        }

        // The most derived declaration of an instance method with that name, any access.
        internal static MethodInfo FindMethod(Type type, string name, int maxParameters)
        {
            var key = (type, name, maxParameters);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= maxParameters)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methods[key] = found;
            }
            return found;
        }

        // Calls a Unity message if the component declares it; an exception is logged, as Unity does.
        internal static void Send(Component c, string message, object argument = null, bool withArgument = false)
        {
            MethodInfo m = FindMethod(c.GetType(), message, withArgument ? 1 : 0);
            if (m == null)
            {
                return;
            }
            // Here any message that returns an IEnumerator runs as a coroutine, Awake and Update
            // included, whereas Unity does so only for Start and some event messages such as
            // OnCollisionEnter.
            try
            {
                // A message written as an iterator (IEnumerator Start) runs as a coroutine.
                if (m.Invoke(c, m.GetParameters().Length == 1 ? new[] { argument } : null) is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e;
                while (inner is TargetInvocationException && inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                Host.Write("Error: " + inner);
            }
        }

        // Every component on an active object (enabled and started unless all is set).
        internal static void Broadcast(string message, bool all = false, object argument = null, bool withArgument = false)
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && go.activeInHierarchy && (all || IsEnabled(c) && c.started))
                    {
                        Send(c, message, argument, withArgument);
                    }
                }
            }
        }

        internal static void RunFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            time += Time.deltaTime;
            Input.NextFrame();

            List<Action> loads = new List<Action>(pendingLoads);
            pendingLoads.Clear();
            loads.ForEach(load => load());

            for (bool any = true; any;)
            {
                any = false;
                foreach (GameObject go in objects.ToArray())
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.started && c.awoken && !c.destroyed && go.activeInHierarchy && IsEnabled(c))
                        {
                            c.started = any = true;
                            Send(c, "Start");
                        }
                    }
                }
            }

            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Nothing caps the steps per frame here: a 1 s frame adds 1.0 to the accumulator and
            // runs 50 FixedUpdate steps, whereas Unity limits one frame's fixed steps by
            // Time.maximumDeltaTime.
            while (fixedAccumulator >= FixedStep - 1e-6)
            {
                fixedAccumulator -= FixedStep;
                Time.deltaTime = FixedStep;
                Broadcast("FixedUpdate");
                foreach (GameObject go in objects.ToArray())
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.destroyed && go.activeInHierarchy)
                        {
                            (c as Rigidbody)?.Step(FixedStep);
                            (c as Rigidbody2D)?.Step(FixedStep);
                        }
                    }
                }
            }
            Time.deltaTime = frameDelta;

            Broadcast("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Resume();
            }
            coroutines.RemoveAll(co => co.done);
            Broadcast("LateUpdate");

            foreach (KeyValuePair<Object, double> entry in destroyQueue.ToArray())
            {
                if (entry.Value <= time + 1e-9)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.live)
                        {
                            c.live = false;
                            Send(c, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.awoken)
                        {
                            Send(c, "OnDestroy");
                        }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.Attach(null);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                }
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.destroyed = true;
                c.go?.components.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            go.transform.children.ForEach(t => Collect(t.go, tree));
        }

        // Single destroys every object first; the builder's objects belong to the new scene.
        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                objects.FindAll(go => go.transform.parentValue == null && go.scene != AssetScene).ForEach(DestroyNow);
                loadedScenes.Clear();
                activeScene = name;
            }
            loadedScenes.Add(name);
            if (!builders.TryGetValue(name, out Action build))
            {
                Host.Write("Scene '" + name + "' has no builder; loaded empty");
                return;
            }
            string outer = buildScene;
            buildScene = name;
            try
            {
                build();
            }
            finally
            {
                buildScene = outer;
            }
        }

        internal static void UnloadNow(string name)
        {
            objects.FindAll(go => go.transform.parentValue == null && go.scene == name).ForEach(DestroyNow);
            loadedScenes.Remove(name);
            if (activeScene == name)
            {
                activeScene = loadedScenes.Count > 0 ? loadedScenes[loadedScenes.Count - 1] : null;
            }
        }
    }
}
