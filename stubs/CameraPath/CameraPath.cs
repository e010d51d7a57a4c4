// Stand-in for the camera path asset's CameraPath, CameraPathControlPoint, CameraPathAnimator and CameraPathPoint: plain state; nothing follows the path.
using System.Collections.Generic;
using UnityEngine;

public class CameraPathPoint
{
}

public class CameraPathControlPoint
{
    public Vector3 localPosition { get; set; }
}

public class CameraPath : MonoBehaviour
{
    private readonly List<CameraPathControlPoint> points = new List<CameraPathControlPoint>();

    // The path holds points 0..index once asked for index; null for a negative index.
    public CameraPathControlPoint GetPoint(int index)
    {
        if (index < 0)
        {
            return null;
        }
        while (points.Count <= index)
        {
            points.Add(new CameraPathControlPoint());
        }
        return points[index];
    }
}

public class CameraPathAnimator : MonoBehaviour
{
    public bool isPlaying { get; private set; }

    // Like the asset's default, the animation starts playing when the object starts.
    private void Start()
    {
        isPlaying = true;
    }

    public void Play()
    {
        isPlaying = true;
    }

    public void Pause()
    {
        isPlaying = false;
    }
}
