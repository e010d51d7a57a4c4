// Stand-in for UnityEngine.Object (Unity engine): instance ids, destroyed-is-null semantics, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private int id = ++lastId;
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            // Reading the name of a destroyed object throws a MissingReferenceException in Unity;
            // this stub still returns the stored name.
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        // A destroyed object prints as "null", as Unity's does.
        public override string ToString()
        {
            return destroyed ? "null" : name;
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        // Takes effect at the end of the frame once t seconds of scaled time have passed.
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Loop.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Loop.time + t));
            }
        }

        // Active objects only, like Unity.
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Loop.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T found)
                {
                    return found;
                }
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        private static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Any other Object is copied with MemberwiseClone, a shallow copy of every field,
                // private and [NonSerialized] ones included. Unity copies such an object through
                // serialization, so its non-serialized fields are not carried over.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            var map = new Dictionary<Object, Object>();
            Loop.suspend++;
            GameObject root;
            try
            {
                root = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from)
                    {
                        CopyFields(from, pair.Value, from.GetType(), map);
                    }
                }
                root.name = source.name + "(Clone)";
                Transform t = root.transform, s = source.transform;
                if (parent != null)
                {
                    Loop.SetScene(root, parent.gameObject.scene);
                    t.Attach(parent);
                }
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent == null)
                {
                    t.localPosition = s.position;
                    t.localRotation = s.rotation;
                }
            }
            finally
            {
                Loop.suspend--;
            }
            Loop.Refresh(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            Transform s = source.transform;
            if (s is RectTransform)
            {
                go.AddComponentOfType(typeof(RectTransform));
            }
            go.transform.CopyLocal(s);
            map[s] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AddComponentOfType(c.GetType());
                    if (c is Behaviour b)
                    {
                        ((Behaviour)map[c]).enabledValue = b.enabledValue;
                    }
                }
            }
            foreach (Transform child in s.children)
            {
                CloneTree(child.gameObject, map).transform.Attach(go.transform);
            }
            return go;
        }

        // Copies the fields declared below the engine's own base classes (and Transform's own). Of a
        // game script only the serialized fields are copied, as Unity does: the public ones not
        // marked [NonSerialized]; its private fields keep the clone's own initial values.
        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth = 0)
        {
            for (; type != null && type != typeof(Object) && type != typeof(Component) && type != typeof(Transform) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                bool script = type.Assembly != typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked [SerializeField] are skipped as well, though Unity
                    // serializes and copies them. Public readonly fields are still copied here,
                    // though Unity does not serialize them.
                    if (script && (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute), false)))
                    {
                        continue;
                    }
                    if (TryCopy(f.GetValue(from), map, depth, out object value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        // Engine objects inside the clone are remapped, lists, arrays and [Serializable] classes are
        // copied; other reference types (delegates, dictionaries ...) keep the clone's own value.
        private static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return true;
            }
            if (v is Object o)
            {
                result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            Type type = v.GetType();
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(TryCopy(array.GetValue(i), map, depth, out object e) ? e : null, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    list.Add(TryCopy(item, map, depth, out object e) ? e : null);
                }
                result = list;
                return true;
            }
            if (depth < 10 && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(v is Delegate))
            {
                result = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, result, type, map, depth + 1);
                return true;
            }
            return false;
        }
    }
}
