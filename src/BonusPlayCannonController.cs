/*
 * Aims the cannon from drag events delivered by the touch base class, whether they come from
 * touch, mouse or keyboard. Each move's delta is scaled and passed to SmoothRotator.Rotate, which
 * keeps target, follow and velocity angles across calls through the ref fields. Reset clears that
 * smoothing state, and InputPosition exposes the last scaled delta.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BonusPlayCannonController : QUARENEXTouchMonoBehaviour<BonusPlayCannonController>
{
    private Quaternion m_OriginalRotation;

    public Vector2 InputPosition = new Vector3(0, 0);
    public Vector3 rotationRange = new Vector3(0, 0, 70f);
    public float rotationSpeed = 10;
    public float dampingTime = 0.2f;

    private Vector3 m_TargetAngles = new Vector3();
    private Vector3 m_FollowAngles = new Vector3();
    private Vector3 m_FollowVelocity = new Vector3();

    // Start is called before the first frame update
    void Start()
    {
        m_OriginalRotation = transform.rotation;
    }


    public void Reset()
    {
        this.m_TargetAngles = new Vector3();
        this.m_FollowAngles = new Vector3();
        this.m_FollowVelocity = new Vector3();
    }


    protected override void OnTouchMoved(IEnumerable<TouchDetail> touches)
    {
        var touch = touches.FirstOrDefault();

        var mouseMove = touch.deltaPosition;
        var moveByMaxWidth = 5f;

        // Short deltas are scaled by their own length, which damps tiny jitter: a (0.5, 0) delta
        // is multiplied by 2.5 to (1.25, 0), while (4, 0) is multiplied by 5 to (20, 0).
        if (mouseMove.magnitude < 1f)
        {
            moveByMaxWidth *= mouseMove.magnitude; // counter small movement adjustment
        }

        mouseMove.x *= moveByMaxWidth;
        mouseMove.y *= moveByMaxWidth;

        transform.rotation = SmoothRotator.Rotate(transform.rotation, ref m_OriginalRotation, ref m_TargetAngles, ref m_FollowAngles, ref m_FollowVelocity, rotationRange, rotationSpeed, dampingTime, mouseMove.x, mouseMove.y);


        this.InputPosition.x = mouseMove.x;
        this.InputPosition.y = mouseMove.y;
    }
}
