using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The bullet in flight. Fire launches it from its BulletData; spin bends it after its wait until
/// it first touches something; hazards may capture and hold it. It ends once it has lain still
/// for restSeconds after a collision, sank in water, went out of bounds or was out, uncaptured,
/// for maxFlightSeconds: it is destroyed and its cannon (AssociatedPlayerState) told where to go.
/// </summary>
public class FireController : QUARENEXBaseMonoBehaviour<FireController>
{
    [Serializable]
    public class SpinData
    {
        public Vector2 value;
        public float magnitude;
        public float speed;
    }

    /// <summary>
    /// Unity's default gravity, which rigidbodies fall by.
    /// </summary>
    internal static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

    public float MaxCapturedTimeSeconds;
    public bool IsCaptured;
    public Transform CapturedFollowPosition;

    /// <summary>
    /// At rest: squared speed below restSqrVelocity for restSeconds after a collision, as
    /// TestFireController treats its compare shot. Lost after maxFlightSeconds uncaptured without
    /// coming to rest, the time TestFireController gives a shot.
    /// </summary>
    public float restSqrVelocity = 0.05f;
    public float restSeconds = 2f;
    public float maxFlightSeconds = 30f;

    public bool hasCollided { get; private set; }
    public bool hasChopped { get; private set; }

    public bool isInContact
    {
        get
        {
            return contacts.Count > 0;
        }
    }

    private List<GameObject> contacts = new List<GameObject>();
    private List<Vector3> heldVelocities;
    private SpinData spin;
    private float spinWaitSeconds;
    private float spinElapsedTime;
    private float restElapsedTime;
    private float flightElapsedTime;
    private int waterHits;
    private bool finished;

    protected override void OnAwake()
    {
        foreach (var bulletCollider in GetComponentsInChildren<BulletColliderController>())
        {
            bulletCollider.onBulletHitEnter += OnHitEnter;
            bulletCollider.onBulletHitExit += OnHitExit;
        }
    }

    /// <summary>
    /// Speed BasePower + Power * powerPercentage along the bullet's forward, turned sideways by
    /// accuracy * MaxAccuracy degrees (accuracy 0 is straight, -1 and 1 the widest miss).
    /// </summary>
    internal static Vector3 LaunchVelocity(BulletData data, Transform from, float powerPercentage, float accuracy)
    {
        double angle = accuracy * data.MaxAccuracy * Math.PI / 180d;
        var direction = from.forward * (float)Math.Cos(angle) + from.right * (float)Math.Sin(angle);
        return direction * (data.BasePower + data.Power * powerPercentage);
    }

    /// <summary>
    /// Launches every body of the bullet, tumbling about its torqueDirection by baseTorqueAmount
    /// (at most MaxTorque).
    /// </summary>
    public void Fire(float powerPercentage, float accuracy)
    {
        var data = GetComponent<BulletData>();
        var velocity = LaunchVelocity(data, transform, powerPercentage, accuracy);
        var axis = data.torqueDirection == BulletData.TorqueDirection.forward ? transform.forward : data.torqueDirection == BulletData.TorqueDirection.up ? transform.up : transform.right;
        var tumble = axis * Math.Min(data.baseTorqueAmount, data.MaxTorque);
        foreach (var body in GetRigidBodies())
        {
            body.velocity = velocity;
            body.angularVelocity = tumble;
        }
    }

    /// <summary>
    /// From waitMilliseconds on, until the first contact, the flight is pushed toward value (x
    /// across the flight, y up) by magnitude * speed * the bullet's SpinValue, per second.
    /// </summary>
    public void setSpinData(Vector2 value, float magnitude, float speed, double waitMilliseconds)
    {
        spin = new SpinData() { value = value, magnitude = magnitude, speed = speed };
        spinWaitSeconds = (float)(waitMilliseconds / 1000d);
        spinElapsedTime = 0f;
    }

    public Rigidbody GetRigidBody()
    {
        return GetComponentsInChildren<Rigidbody>().FirstOrDefault();
    }

    public List<Rigidbody> GetRigidBodies()
    {
        return GetComponentsInChildren<Rigidbody>().ToList();
    }

    public Transform getBodyTransform()
    {
        var body = GetRigidBody();
        return body != null ? body.transform : transform;
    }

    public float getVelocity()
    {
        var body = GetRigidBody();
        return body != null ? body.velocity.magnitude : 0f;
    }

    /// <summary>
    /// Holds every body where its captor puts it; StartVelocity gives the velocities back.
    /// </summary>
    public void StopVelocity()
    {
        var bodies = GetRigidBodies();
        heldVelocities = bodies.Select(x => x.velocity).ToList();
        bodies.ForEach(x =>
        {
            x.velocity = Vector3.zero;
            x.isKinematic = true;
        });
    }

    public void StartVelocity()
    {
        var bodies = GetRigidBodies();
        for (int i = 0; i < bodies.Count; i++)
        {
            bodies[i].isKinematic = false;
            if (heldVelocities != null && i < heldVelocities.Count)
            {
                bodies[i].velocity = heldVelocities[i];
            }
        }
        heldVelocities = null;
    }

    void FixedUpdate()
    {
        if (finished)
        {
            return;
        }

        if (!IsCaptured)
        {
            flightElapsedTime += Time.deltaTime;
        }
        if (spin != null && !hasCollided && !IsCaptured)
        {
            spinElapsedTime += Time.deltaTime;
            if (spinElapsedTime >= spinWaitSeconds)
            {
                var data = GetComponent<BulletData>();
                foreach (var body in GetRigidBodies())
                {
                    var v = body.velocity;
                    var across = new Vector3(v.z, 0f, -v.x).normalized;
                    body.AddForce((across * spin.value.x + Vector3.up * spin.value.y) * (spin.magnitude * spin.speed * data.SpinValue), ForceMode.Acceleration);
                }
            }
        }

        var main = GetRigidBody();
        bool still = main == null || main.velocity.sqrMagnitude < restSqrVelocity;
        restElapsedTime = hasCollided && !IsCaptured && still ? restElapsedTime + Time.deltaTime : 0f;
        if (restElapsedTime >= restSeconds)
        {
            Finish(getBodyTransform().position);
        }
        else if (flightElapsedTime >= maxFlightSeconds)
        {
            Finish(null);
        }
    }

    private void OnHitEnter(IEnumerable<CollidingObject> hits)
    {
        var data = GetComponent<BulletData>();
        foreach (var hit in hits.ToList())
        {
            hasCollided = true;
            if (!contacts.Contains(hit.hitGameObject))
            {
                contacts.Add(hit.hitGameObject);
            }

            string tag = hit.hitGameObject.tag;
            if (tag.ToLower().Contains("chop"))
            {
                hasChopped = true;
            }

            var award = hit.hitGameObject.GetComponentAssociated<OnHoleAward>();
            if (award != null)
            {
                award.GetAvailableAchievements(hit.contactPoint, hit.hitGameObject.transform);
            }

            if (tag == "OutOfBounds")
            {
                Finish(null);
                return;
            }

            // A bullet that cannot float sinks once it has skipped its number of times; the cannon
            // goes to the water's nearest respawn point.
            if (tag == "Water" && !data.canFloat && ++waterHits > (spin != null ? data.maxWaterSkipWithSpin : data.maxWaterSkip))
            {
                var water = hit.hitGameObject.GetComponentAssociated<WaterData>();
                var respawn = water != null && water.respawnPositions != null ? water.respawnPositions.OrderBy(x => Vector3.Distance(x.position, hit.contactPoint)).FirstOrDefault() : null;
                Finish(respawn != null ? respawn.position : (Vector3?)null);
                return;
            }
        }
    }

    private void OnHitExit(IEnumerable<CollidingObject> hits)
    {
        foreach (var hit in hits.ToList())
        {
            contacts.Remove(hit.hitGameObject);
        }
    }

    /// <summary>
    /// rest is where the cannon goes; null (lost) puts it back where it fired from.
    /// </summary>
    private void Finish(Vector3? rest)
    {
        if (finished)
        {
            return;
        }

        finished = true;
        var owner = GetComponent<AssociatedPlayerState>();
        Destroy(gameObject);
        if (owner != null && owner.playerState != null)
        {
            owner.playerState.GetCannonFireController().BulletFinished(rest);
        }
    }
}
