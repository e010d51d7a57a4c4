/*
 * Tracks the physics-step rotation of the object it sits on: each FixedUpdate compares world
 * rotation with the previous step's for hasMoved and shifts local Euler angles into
 * PreviousRotation and CurrentRotation.
 */
using UnityEngine;

public class CannonRotationMonitor : QUARENEXBaseMonoBehaviour<CannonRotationMonitor>
{
    private Quaternion _previousRotation;
    private bool _hasMoved;
    public Vector3 PreviousRotation { get; private set; }
    public Vector3 CurrentRotation { get; private set; }

    public bool hasMoved()
    {
        return _hasMoved;
    }

    void Start()
    {
        _previousRotation = transform.rotation;
        // Until the first FixedUpdate, PreviousRotation stays at zero.
        CurrentRotation = transform.localRotation.eulerAngles;
    }

    void FixedUpdate()
    {
        _hasMoved = _previousRotation != transform.rotation;
        _previousRotation = transform.rotation;
        PreviousRotation = CurrentRotation;
        CurrentRotation = transform.localRotation.eulerAngles;
    }
}
