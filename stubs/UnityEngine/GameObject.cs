// Stand-in for UnityEngine.GameObject (Unity engine): name, tag, layer, activation, components, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal string scene;
        private Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        // Host call (scene builders create objects this way): created active, in the scene being
        // built or else the active scene.
        public GameObject(string name)
        {
            this.name = name;
            scene = Loop.CurrentScene;
            transformValue = new Transform();
            transformValue.go = this;
            components.Add(transformValue);
            Loop.objects.Add(this);
        }

        // The setter is also a host call (a scene tags its objects, e.g. "MainCamera").
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// The getter is internal here, so game code can't read layer, while Unity's
        /// GameObject.layer is public both ways.
        /// </summary>
        public int layer { internal get; set; }
        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parentValue)
                {
                    if (!t.go.activeSelfValue || t.go.destroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                Loop.Refresh(this);
            }
        }

        // On an active object Awake and OnEnable run at once.
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponentOfType(typeof(T));
        }

        internal Component AddComponentOfType(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transformValue is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.go = this;
                    rect.Replace(transformValue);
                    components[components.IndexOf(transformValue)] = rect;
                    transformValue.destroyed = true;
                    transformValue = rect;
                }
                return type.IsInstanceOfType(transformValue) ? transformValue : null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Loop.Refresh(this, c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Internal in this stub, so game code can't call it on a GameObject, while Unity's
        /// GameObject.GetComponents&lt;T&gt; is public.
        /// </summary>
        internal T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<T> found = Collect<T>(false, new List<T>());
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Collect<T>(false, new List<T>()).ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Collect<T>(includeInactive, new List<T>()).ToArray();
        }

        // Depth first, this object first; the object asked is always searched, its inactive
        // children only when asked.
        internal List<T> Collect<T>(bool includeInactive, List<T> found, bool asked = true)
        {
            if (asked || includeInactive || activeInHierarchy)
            {
                foreach (Component c in components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
                foreach (Transform child in transformValue.children)
                {
                    child.go.Collect(includeInactive, found, false);
                }
            }
            return found;
        }

        // An active object by name; "a/b" finds b under an active a.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Loop.objects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || name.StartsWith("/") && go.transform.parentValue != null)
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                Transform t = go.transform.Find(parts[1]);
                if (t != null && t.go.activeInHierarchy)
                {
                    return t.go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Gives an empty array for a tag never assigned, while Unity throws for a tag not
            // defined in the project's tag list.
            return Loop.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
