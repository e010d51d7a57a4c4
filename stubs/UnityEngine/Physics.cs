// Stand-in for the Unity engine's physics: rigidbodies move by velocity and gravity; nothing detects contacts (the host delivers collisions).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        private const float MaxAngularVelocity = 7f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; } = 1f;
        public float drag { get; }
        public float angularDrag { get; } = 0.05f;
        public Vector3 centerOfMass { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += Change(force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            velocity += Change(Quaternion.Rotate(transform.rotation, force), mode);
        }

        // Unit inertia: torque changes angular velocity like force changes velocity.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += Change(torque, mode);
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        private Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Acceleration: return f * Loop.FixedStep;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        // One fixed step: gravity, drag, then move and turn.
        internal void Step(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            velocity = (velocity + new Vector3(0f, -9.81f, 0f) * dt) * Mathf.Clamp01(1f - drag * dt);
            Vector3 w = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
            angularVelocity = w.magnitude > MaxAngularVelocity ? w.normalized * MaxAngularVelocity : w;
            transform.position += velocity * dt;
            float radians = angularVelocity.magnitude * dt;
            if (radians > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(radians * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
            }
        }
    }

    // Spins about Z only, in degrees per second; angularDrag slows it each fixed step.
    public class Rigidbody2D : Component
    {
        public float angularVelocity { get; set; }
        // Host call: set as a scene would (not read by the game).
        public float angularDrag { internal get; set; } = 0.05f;

        // Unit inertia, applied over one fixed step.
        public void AddTorque(float torque)
        {
            angularVelocity += torque * Loop.FixedStep * Mathf.Rad2Deg;
        }

        internal void Step(float dt)
        {
            transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
            angularVelocity *= Mathf.Max(0f, 1f - dt * angularDrag);
        }
    }

    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        public PhysicMaterial material { get; }

        // No bounds are kept: the collider's position.
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return transform.position;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
    }

    public class MeshCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
    }

    // The setters are host calls: Host.Collide and tests build contacts as the physics engine would.
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    // The setters are host calls, like ContactPoint's.
    public class Collision
    {
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; set; }
    }

    // Nothing reads a ray back: Physics.Raycast finds no collider.
    public struct Ray
    {
    }

    public struct RaycastHit
    {
        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; }
    }

    // Colliders are not tracked, so a ray hits nothing.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return default(RaycastHit2D);
        }
    }

    // Unity's built-in layers; any other name is given the next free user layer (8 and up) on first use.
    public struct LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                if (layers.Count >= 32)
                {
                    return -1;
                }
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }
    }
}
