/*
 * Computes a damped local rotation from horizontal and vertical input. Target angles are wrapped
 * into -180 to 180, advanced by input times speed times scaled delta time and clamped to half of
 * each rotationRange axis. The rotation is then built from the original rotation and the follow
 * angles, with x negated. The caller owns the ref state and must pass the same variables every
 * frame for the damping to carry over.
 */
using UnityEngine;

public class SmoothRotator {
    public static Quaternion Rotate(Quaternion localRotation, ref Quaternion m_OriginalRotation, ref Vector3 m_TargetAngles, ref Vector3 m_FollowAngles, ref Vector3 m_FollowVelocity, Vector3 rotationRange, float rotationSpeed, float dampingTime, float inputH, float inputV) {
        localRotation = m_OriginalRotation;

        // Follow angles shift by the same 360 so their gap to the target is kept: target 190 with
        // follow 185 becomes -170 and -175, and SmoothDamp does not sweep a full turn.
        if (m_TargetAngles.y > 180) {
            m_TargetAngles.y -= 360;
            m_FollowAngles.y -= 360;
        }

        if (m_TargetAngles.x > 180) {
            m_TargetAngles.x -= 360;
            m_FollowAngles.x -= 360;
        }

        if (m_TargetAngles.z > 180) {
            m_TargetAngles.z -= 360;
            m_FollowAngles.z -= 360;
        }

        if (m_TargetAngles.y < -180) {
            m_TargetAngles.y += 360;
            m_FollowAngles.y += 360;
        }

        if (m_TargetAngles.x < -180) {
            m_TargetAngles.x += 360;
            m_FollowAngles.x += 360;
        }

        if (m_TargetAngles.z < -180) {
            m_TargetAngles.z += 360;
            m_FollowAngles.z += 360;
        }

        m_TargetAngles.y += inputH * rotationSpeed * Extensions.deltaTimeScaled();
        m_TargetAngles.x += inputV * rotationSpeed * Extensions.deltaTimeScaled();
        // Roll uses inputH, so horizontal input drives yaw and roll together.
        m_TargetAngles.z += inputH * rotationSpeed * Extensions.deltaTimeScaled();

        // A range of 360 or more leaves the axis unclamped; a range.y of 90 limits yaw to -45
        // through 45.
        if (rotationRange.y < 360)
            m_TargetAngles.y = Mathf.Clamp(m_TargetAngles.y, -rotationRange.y * .5f, rotationRange.y * .5f);

        if (rotationRange.x < 360)
            m_TargetAngles.x = Mathf.Clamp(m_TargetAngles.x, -rotationRange.x * .5f, rotationRange.x * .5f);

        if (rotationRange.z < 360)
            m_TargetAngles.z = Mathf.Clamp(m_TargetAngles.z, -rotationRange.z * .5f, rotationRange.z * .5f);

        // Damp angle values for smoothed transitions.
        m_FollowAngles = Vector3.SmoothDamp(m_FollowAngles, m_TargetAngles, ref m_FollowVelocity, dampingTime);

        // Finally rotate character to rotation.
        localRotation = m_OriginalRotation * Quaternion.Euler(-m_FollowAngles.x, m_FollowAngles.y, m_FollowAngles.z);

        return localRotation;
    }
}
