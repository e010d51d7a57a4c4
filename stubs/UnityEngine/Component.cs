// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine).
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, live, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        /// <summary>
        /// Read-only in this stub, while Unity's Component.tag can also be set.
        /// </summary>
        public string tag { get { return go.tag; } }

        // A component shares its object's name.
        public override string name
        {
            get { return go != null ? go.name : base.name; }
            set
            {
                if (go != null)
                {
                    go.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        // Switching calls OnEnable/OnDisable when the object is active.
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    if (go != null)
                    {
                        Loop.Refresh(go, this);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }

        // The first step runs inside this call; an inactive object can't start one.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || !CanStart())
            {
                return null;
            }
            var co = new Coroutine(this, routine);
            Loop.coroutines.Add(co);
            co.Advance();
            return co;
        }

        // An iterator method starts a coroutine; any other method simply runs.
        public Coroutine StartCoroutine(string methodName)
        {
            if (!CanStart())
            {
                return null;
            }
            MethodInfo method = Loop.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object result;
            try
            {
                result = method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            return result is IEnumerator routine ? StartCoroutine(routine) : null;
        }

        private bool CanStart()
        {
            if (go != null && go.activeInHierarchy && !destroyed)
            {
                return true;
            }
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return false;
        }
    }
}
