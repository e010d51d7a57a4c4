using UnityEngine;

/// <summary>
/// A camera kept at an offset from its target; sounds measure their distance from it when it
/// exists.
/// </summary>
public class CameraFollow : QUARENEXBaseMonoBehaviour<CameraFollow>
{
    public Transform target;
    public Vector3 offset;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position + offset;
        }
    }
}
