// Stand-in for the Unity engine's Camera: no rendering; Camera.main and a plain perspective screen/world conversion.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Unity's default vertical field of view, in degrees.
        private const float FieldOfView = 60f;

        private static readonly List<Camera> enabledCameras = new List<Camera>();

        static Camera()
        {
            Host.OnReset += () => enabledCameras.Clear();
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in enabledCameras)
                {
                    if (camera != null && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private void OnEnable()
        {
            if (!enabledCameras.Contains(this))
            {
                enabledCameras.Add(this);
            }
        }

        private void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        // position.z is the distance in front of the camera; x and y are pixels from the bottom left.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float halfWidth = halfHeight * Screen.width / Math.Max(1, Screen.height);
            float vx = position.x / Math.Max(1, Screen.width) * 2f - 1f;
            float vy = position.y / Math.Max(1, Screen.height) * 2f - 1f;
            Vector3 local = new Vector3(vx * halfWidth, vy * halfHeight, position.z);
            return transform.position + Quaternion.Rotate(transform.rotation, local);
        }

        // Only passed on to Physics.Raycast, which hits nothing.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray();
        }
    }
}
