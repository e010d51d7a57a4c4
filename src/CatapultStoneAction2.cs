/*
 * Launches the bullet held by action1: it is unparented, turned to stonePosition, made
 * non-kinematic and given a random forward speed plus an upward part and spin. For example, power
 * 40 with powerUpPercentage 0.5 gives 40 forward, 20 up and a torque of 20 about
 * stonePosition.right. An optional particle object is attached to the bullet.
 */
using System;

using UnityEngine;


public class CatapultStoneAction2 : TransformAction
{
    public Transform stonePosition;
    public CatapultStoneAction1 action1;
    public GameObject activateParticleSystem;
    public bool Enabled = true;
    public float powerMin = 30f;
    public float powerMax = 50f;
    public float powerUpPercentage = .50f;

    protected override void OnRun()
    {
        // The bool test on action1.bullet is Unity's check, false when the bullet is null or
        // destroyed.
        if (Enabled && action1 != null && action1.bullet && this.stonePosition != null)
        {
            GameObject bullet = action1.bullet;
            Rigidbody rB = bullet.GetComponent<Rigidbody>();
            bullet.transform.parent = null;
            bullet.transform.rotation = this.stonePosition.rotation;
            rB.isKinematic = false;
            float power = UnityEngine.Random.Range(this.powerMin, this.powerMax);
            rB.velocity = this.stonePosition.forward * power;
            rB.velocity += Vector3.up * (power * powerUpPercentage);

            rB.AddTorque(this.stonePosition.right * (power * powerUpPercentage), ForceMode.VelocityChange);
            if (activateParticleSystem != null)
            {
                GameObject particleFollow = Instantiate(activateParticleSystem);
                particleFollow.transform.position = rB.transform.position;
                particleFollow.transform.parent = rB.transform;
            }
        }
    }
}
