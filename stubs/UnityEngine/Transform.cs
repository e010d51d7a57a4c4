// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): hierarchy and local/world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
        // Kept normalized, as Unity does, so that turns added frame after frame do not drift.
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = Quaternion.Normalized(value); } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.ToWorld(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.ToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        /// <summary>
        /// Read-only in this stub; Unity's forward, right and up can also be set.
        /// </summary>
        public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }
        public Vector3 right { get { return Quaternion.Rotate(rotation, Vector3.right); } }
        public Vector3 up { get { return Quaternion.Rotate(rotation, Vector3.up); } }

        // Setting keeps the world position, rotation and scale, as Unity does.
        public Transform parent
        {
            get { return parentValue; }
            set
            {
                if (ReferenceEquals(value, parentValue))
                {
                    return;
                }
                for (Transform t = value; t != null; t = t.parentValue)
                {
                    if (t == this)
                    {
                        Debug.LogError("Can't make '" + name + "' a child of its own descendant.");
                        return;
                    }
                }
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScaleValue = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                if (value != null)
                {
                    Loop.SetScene(go, value.go.scene);
                }
                Loop.Refresh(go);
            }
        }

        /// <summary>
        /// Internal here; Unity exposes lossyScale publicly.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        // Re-links without touching the local values.
        internal void Attach(Transform newParent)
        {
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
        }

        internal void CopyLocal(Transform source)
        {
            localPositionValue = source.localPositionValue;
            localRotationValue = source.localRotationValue;
            localScaleValue = source.localScaleValue;
        }

        // Takes the place of another transform on the same object (AddComponent<RectTransform>).
        internal void Replace(Transform old)
        {
            CopyLocal(old);
            parentValue = old.parentValue;
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            children.ForEach(c => c.parentValue = this);
        }

        private Vector3 ToWorld(Vector3 p)
        {
            Vector3 v = localPositionValue + Quaternion.Rotate(localRotationValue, Vector3.Scale(localScaleValue, p));
            return parentValue == null ? v : parentValue.ToWorld(v);
        }

        private Vector3 ToLocal(Vector3 p)
        {
            Vector3 v = Quaternion.Rotate(Quaternion.Inverse(localRotationValue), (parentValue == null ? p : parentValue.ToLocal(p)) - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        // A direct child by name, or a path of names separated by '/'; inactive children count.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction);
            }
        }

        // Euler angles in degrees, in the object's own space.
        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotationValue * Quaternion.Euler(eulers);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + Quaternion.Rotate(q, position - point);
            rotation = q * rotation;
        }
    }

    // Anchors and offsets only; rect follows from the parent's rect (or the screen) as in Unity.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        public Rect rect
        {
            get
            {
                var outer = parentValue is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                float w = outer.x * (anchorMax.x - anchorMin.x) + offsetMax.x - offsetMin.x;
                float h = outer.y * (anchorMax.y - anchorMin.y) + offsetMax.y - offsetMin.y;
                // This stub has no pivot: the rect is always centred on the origin, as in Unity
                // with the default pivot of (0.5, 0.5).
                return new Rect(-w / 2f, -h / 2f, w, h);
            }
        }
    }
}
