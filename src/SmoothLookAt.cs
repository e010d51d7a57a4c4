/*
 * Turns this object each frame toward Target's position plus offset. It slerps by scaled delta
 * time times RotationSpeed and stops turning once the current and look rotations lie close enough.
 */
using UnityEngine;

public class SmoothLookAt : QUARENEXBaseMonoBehaviour<SmoothLookAt> {
    public Transform Target;
    public float RotationSpeed;
    public Vector3 offset;

    private Quaternion _lookRotation;
    private Vector3 _direction;

    private void Update() {
        if (Target == null)
            return;

        var endPoint = Target.position + offset;
        _direction = (endPoint - transform.position).normalized;
        _lookRotation = Quaternion.LookRotation(_direction);

        // Arguments go in as current then look, whatever the parameter names say. Distance is
        // symmetric, so the order does not change the result, and 0.5 is the summed Euler-angle
        // gap that counts as done.
        var isComplete = isTransformComplete(0.5f, transform.rotation.eulerAngles, _lookRotation.eulerAngles);
        if (!isComplete)
            transform.rotation = Quaternion.Slerp(transform.rotation, _lookRotation, Extensions.deltaTimeScaled() * RotationSpeed);
    }

    private bool isTransformComplete(float tolerance, Vector3 targetPoint, Vector3 currentPoint) {
        Vector3 vecA = targetPoint;
        Vector3 vecB = currentPoint;

        if (vecA == vecB)
            return true;

        var distance = 0f;

        if (vecA != vecB) {
            vecA = normalizeRotationVector(vecA);
            vecB = normalizeRotationVector(vecB);
            distance = Vector3.Distance(vecA, vecB);
        }

        return distance < tolerance;
    }

    /// <summary>
    /// Unity reports Euler angles in 0 to 360, so one wrap per axis is enough: (350,0,0) against
    /// (5,0,0) becomes -10 against 5, a distance of 15 rather than 345.
    /// </summary>
    private Vector3 normalizeRotationVector(Vector3 r) {
        if (r.x > 180)
            r.x -= 360;
        else if (r.x < -180)
            r.x += 360;

        if (r.y > 180)
            r.y -= 360;
        else if (r.y < -180)
            r.y += 360;

        if (r.z > 180)
            r.z -= 360;
        else if (r.z < -180)
            r.z += 360;

        return r;
    }
}
