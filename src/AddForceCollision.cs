/*
 * Pushes rigidbodies that enter or stay inside this trigger with an impulse built from the
 * forceInfo entries along this object's up, right and forward axes. The impulse is weakened by the
 * body's distance from distanceFrom and scaled by the angle between the push and the body's
 * current velocity. Objects tagged "Bullet" get the full result, and an effect is spawned on them
 * only on entry. Objects tagged "Player" get the same impulse times affectOnCannonPercentage. The
 * angle factor lives in one field that each entry clears; the next call that reaches a Bullet or
 * Player body computes it, and later calls reuse it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ForceInfo
{
    public float forceValue;
    /// <summary>
    /// AddForce matches only up, right and forward; any other direction adds nothing.
    /// </summary>
    public ForceDirection direction;
}
public class AddForceCollision : MonoBehaviour
{
    /// <summary>
    /// Entries are summed, so two entries with the same direction add together.
    /// </summary>
    public List<ForceInfo> forceInfo = new List<ForceInfo>();
    /// <summary>
    /// Zero or less turns the distance falloff off and gives full strength, and distanceFrom is
    /// then not read.
    /// </summary>
    public float maxDistance;
    public Transform distanceFrom;
    public GameObject forceEffect;
    /// <summary>
    /// Null means not yet worked out since the last trigger entry; the one value is shared by every
    /// body touching this trigger until the next entry clears it.
    /// </summary>
    public float? anglePercentage;
    Collider coll = null;
    /// <summary>
    /// Zero, the default, leaves Player-tagged bodies untouched; 0.25 would give them a quarter of
    /// the impulse a bullet gets.
    /// </summary>
    public float affectOnCannonPercentage = 0f;

    void OnTriggerEnter(Collider other)
    {
        // Clearing the factor here makes the angle be measured afresh for the new arrival.
        anglePercentage = null;
        // The frame time is the multiplier, so each call gives a small impulse and the push adds
        // up over the calls while the body stays inside.
        AddForce(other, forceEffect, Time.deltaTime);
    }


    void OnTriggerStay(Collider other)
    {
        // No effect is passed here, so the effect appears once per entry.
        AddForce(other, null, Time.deltaTime);
    }

    private void AddForce(Collider other, GameObject effect = null, float multiplier = 1f)
    {
        if (coll == null)
        {
            coll = GetComponent<Collider>();
        }
        if (other.tag == "Bullet")
        {
            Rigidbody rb = other.GetComponent<Rigidbody>();
            if (rb != null)
            {
                if (effect != null)
                {
                    // Parented to the body so it travels with it, and removed after 5 seconds.
                    GameObject go = Instantiate(effect, rb.transform);
                    Destroy(go, 5);
                }
                var percentage = 1f;
                // Falloff is linear: with maxDistance 10, a body 4 units away gets 1 - 0.4 = 0.6,
                // and at 10 units or more it gets 0.
                if (maxDistance > 0f)
                {
                    var distance = Vector3.Distance(distanceFrom.position, rb.transform.position);
                    percentage = distance / maxDistance;
                    if (percentage > 1f) percentage = 1f;
                    else if (percentage < 0f) percentage = 0.01f;
                    percentage = 1f - percentage;
                }
                Vector3 force = new Vector3();
                // Example: entries up 10 and forward 5 with percentage 0.6 and multiplier 0.02
                // give up * 0.12 + forward * 0.06.
                forceInfo.ForEach((f) =>
                {
                    if (f.direction == ForceDirection.up)
                    {
                        force += transform.up * (f.forceValue * percentage * multiplier);
                    }
                    else if (f.direction == ForceDirection.right)
                    {
                        force += transform.right * (f.forceValue * percentage * multiplier);
                    }
                    else if (f.direction == ForceDirection.forward)
                    {
                        force += transform.forward * (f.forceValue * percentage * multiplier);
                    }
                });

                if (!anglePercentage.HasValue){
                    // Vector3.Angle lies between 0 and 180 degrees, so the factor runs from 0 to
                    // 2: 45 degrees gives 0.5 and 135 gives 1.5. A push along the body's motion is
                    // weakened and a push against it is strengthened.
                    var rawAngle = Vector3.Angle(force, rb.velocity);
                    Extensions.Log("Angle: {0}", rawAngle);
                    if (rawAngle < 90f)
                    {
                        anglePercentage = rawAngle / 90f;
                    }
                    else
                    {
                        if (rawAngle > 180f) rawAngle = 180f;
                        anglePercentage = 1f + (rawAngle - 90f) / 90f;
                    }
                    Extensions.Log("Angle %: {0}", anglePercentage);
                }
                if (anglePercentage.HasValue)
                {
                    force *= anglePercentage.Value;
                }
                // Impulse mode applies the force as an instant change in momentum, taking the
                // body's mass into account.
                rb.AddForce(force, ForceMode.Impulse);
            }
        }
        else if (other.tag == "Player")
        {
            if (affectOnCannonPercentage > 0f)
            {
                Rigidbody rb = other.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    var percentage = 1f;
                    if (maxDistance > 0f)
                    {
                        var distance = Vector3.Distance(distanceFrom.position, rb.transform.position);
                        percentage = distance / maxDistance;
                        if (percentage > 1f) percentage = 1f;
                        else if (percentage < 0f) percentage = 0.01f;
                        percentage = 1f - percentage;
                    }
                    Vector3 force = new Vector3();
                    forceInfo.ForEach((f) =>
                    {
                        if (f.direction == ForceDirection.up)
                        {
                            force += transform.up * (f.forceValue * percentage * multiplier);
                        }
                        else if (f.direction == ForceDirection.right)
                        {
                            force += transform.right * (f.forceValue * percentage * multiplier);
                        }
                        else if (f.direction == ForceDirection.forward)
                        {
                            force += transform.forward * (f.forceValue * percentage * multiplier);
                        }
                    });

                    // The factor is shared with the bullet branch, so whichever body reaches this
                    // check first after an entry fixes it for both kinds.
                    if (!anglePercentage.HasValue)
                    {
                        var rawAngle = Vector3.Angle(force, rb.velocity);
                        Extensions.Log("Angle: {0}", rawAngle);
                        if (rawAngle < 90f)
                        {
                            anglePercentage = rawAngle / 90f;
                        }
                        else
                        {
                            if (rawAngle > 180f) rawAngle = 180f;
                            anglePercentage = 1f + (rawAngle - 90f) / 90f;
                        }
                        Extensions.Log("Angle %: {0}", anglePercentage);
                    }
                    if (anglePercentage.HasValue)
                    {
                        force *= anglePercentage.Value;
                    }
                    force *= affectOnCannonPercentage;
                    rb.AddForce(force, ForceMode.Impulse);
                }
            }
        }
    }
}
