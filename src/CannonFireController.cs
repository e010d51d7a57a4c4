using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// On a player's cannon (the cart's root): fires the chosen bullet from the barrel, keeps the
/// mulligan snapshot, and moves the cannon to where the bullet came to rest. While it is the
/// current player's, it also estimates where the aimed shot will land (GameSettings.Estimated*).
/// </summary>
public class CannonFireController : QUARENEXBaseMonoBehaviour<CannonFireController>
{
    public GameObject cannonCamera;
    public Transform firePoint;

    /// <summary>
    /// Seconds between the fire press and the launch.
    /// </summary>
    public float waitForFire;

    public MulliganTransform Mulligan { get; private set; }
    public bool MulliganComplete { get; set; }

    private GameObject shot;
    private FireController flight;
    private bool firing;
    private bool inFlight;
    private Vector3 restPosition;
    private Vector3 lastShotPosition;

    void Start()
    {
        restPosition = transform.position;
    }

    /// <summary>
    /// Fires bulletPrefabs[bullet - 1] with power 0..1 and accuracy -1..1; torque spins it about
    /// its right axis and turn about its up axis. Ignored while a shot is under way.
    /// </summary>
    public void Fire(float power, float accuracy, float torque, float turn, float waitForFire, int bullet)
    {
        if (firing)
        {
            return;
        }

        firing = true;
        StartCoroutine(Launch(power, accuracy, torque, turn, waitForFire, bullet));
    }

    private IEnumerator Launch(float power, float accuracy, float torque, float turn, float wait, int bullet)
    {
        if (wait > 0f)
        {
            yield return new WaitForSeconds(wait);
        }

        var game = GameController.Instance;
        var player = getCannonPlayerState();
        // Only the current player's shot is the live one; a race opponent replaying its recorded
        // shot fires its bullet without the live player's inventory, controls, music or view.
        bool live = player == game.GetCannonPlayerState();
        var data = game.bulletPrefabs[bullet - 1];
        if (live)
        {
            if (!data.isUnlocked)
            {
                // None left of a paid bullet: the free one goes instead and becomes the current
                // one.
                var free = game.bulletPrefabs.FirstOrDefault(x => x.overrideUnlocked);
                if (free != null)
                {
                    data = free;
                    game.CurrentBullet = game.bulletPrefabs.IndexOf(free) + 1;
                }
            }
            else if (!data.overrideUnlocked)
            {
                var owned = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(x => x.Id == data.ID);
                if (owned != null)
                {
                    owned.Count--;
                    GameSettings.preferences.Save();
                }
            }
        }

        Mulligan = new MulliganTransform() { Parent = transform.parent, Position = transform.parent != null ? transform.localPosition : transform.position, Strokes = 1 };
        MulliganComplete = false;
        // Where it shoots from, which a mulligan or a rolling cart may have changed since the
        // last rest: a lost bullet leaves it here.
        restPosition = transform.position;
        player.MoveToParent = null;
        player.Stroke++;

        var from = firePoint != null ? firePoint : transform;
        shot = Instantiate(data.gameObject, from.position, from.rotation);
        shot.SetActive(true);
        foreach (var owner in shot.GetComponentsInChildren<AssociatedPlayerState>())
        {
            owner.playerState = player;
        }
        flight = shot.GetComponent<FireController>();
        flight.Fire(power, accuracy);
        foreach (var body in flight.GetRigidBodies())
        {
            body.AddTorque(shot.transform.right * torque + shot.transform.up * turn, ForceMode.VelocityChange);
        }
        lastShotPosition = flight.getBodyTransform().position;
        inFlight = true;
        if (!live)
        {
            yield break;
        }

        if (game.textController != null)
        {
            game.textController.SetStroke(player.Stroke);
        }
        GameSettings.ShotPower = null;
        GameSettings.MeterShotPower = null;

        // The music, faded out while the shot was set up, swells with it.
        var music = GameMusicController.Instance;
        if (music != null)
        {
            music.FadeIn();
        }

        // The shot camera takes over from the player's camera and follows the bullet.
        var mainCamera = game.getMainCamera();
        if (game.resumeShotCamera != null && mainCamera != null)
        {
            game.resumeShotCamera.transform.position = mainCamera.transform.position;
            game.resumeShotCamera.transform.rotation = mainCamera.transform.rotation;
            game.resumeShotCamera.SetMainCamera(mainCamera, shot);
            game.resumeShotCamera.gameObject.SetActive(true);
            mainCamera.DisableCamera(false);
        }
    }

    void Update()
    {
        if (flight != null)
        {
            lastShotPosition = flight.getBodyTransform().position;
        }
        else if (inFlight)
        {
            // Destroyed by something else (a fox drops it, say): the cannon goes where it was last.
            EndFlight(lastShotPosition);
        }

        var game = GameController.Instance;
        if (game != null && !firing && game.GetCurrentCannonPlayer() == gameObject)
        {
            Estimate(game.bulletPrefabs[game.CurrentBullet - 1]);
        }
    }

    /// <summary>
    /// From the bullet that came to rest (null: lost, the cannon goes back where it fired from).
    /// </summary>
    internal void BulletFinished(Vector3? rest)
    {
        EndFlight(rest ?? restPosition);
    }

    private void EndFlight(Vector3 rest)
    {
        firing = false;
        inFlight = false;
        shot = null;
        flight = null;
        restPosition = rest;

        transform.parent = getCannonPlayerState().MoveToParent;
        transform.position = rest;
        var collisionController = GetComponent<CannonCollisonController>();
        if (collisionController != null)
        {
            collisionController.ResetCollision();
        }

        var game = GameController.Instance;
        if (game != null)
        {
            game.ShotOver(getCannonPlayerState());
        }
    }

    /// <summary>
    /// The landing at the chosen power (ShotPower, else the running meter, else full) and at full
    /// power, with the chosen shot's apex. The flight is followed under gravity until a raycast
    /// meets a collider (its tag tells out of bounds and green, its normal the landing's) or it
    /// falls back to the cart's height, whose flat ground gives the landing normal (up).
    /// </summary>
    private void Estimate(BulletData data)
    {
        var from = firePoint != null ? firePoint : transform;
        float power = GameSettings.ShotPower ?? GameSettings.MeterShotPower ?? 1f;
        Vector3 apex;
        bool outOfBounds, onGreen;
        Vector3 normal;
        GameSettings.EstimatedShotLocation = Trace(from.position, FireController.LaunchVelocity(data, from, power, 0f), out apex, out outOfBounds, out onGreen, out normal);
        GameSettings.EstimatedShotRotation = normal;
        GameSettings.EstimatedShotHighPoint = apex;
        GameSettings.EstimatedOOB = outOfBounds;
        GameSettings.EstimantedOnGreen = onGreen;
        GameSettings.EstimatedShotMaxLocation = Trace(from.position, FireController.LaunchVelocity(data, from, 1f, 0f), out apex, out outOfBounds, out onGreen, out normal);
        GameSettings.EstimatedShotMaxRotation = normal;
    }

    private Vector3 Trace(Vector3 start, Vector3 velocity, out Vector3 apex, out bool outOfBounds, out bool onGreen, out Vector3 normal)
    {
        outOfBounds = false;
        onGreen = false;
        normal = Vector3.up;
        float g = -FireController.Gravity.y;
        float drop = start.y - transform.position.y;
        float flightTime = (velocity.y + (float)Math.Sqrt(Math.Max(0f, velocity.y * velocity.y + 2f * g * drop))) / g;
        apex = PointAt(start, velocity, Math.Max(0f, Math.Min(flightTime, velocity.y / g)));

        var previous = start;
        for (int i = 1; i <= 20; i++)
        {
            var next = PointAt(start, velocity, flightTime * i / 20f);
            RaycastHit hit;
            if (Physics.Raycast(previous, (next - previous).normalized, out hit, Vector3.Distance(previous, next)))
            {
                outOfBounds = hit.collider.tag == "OutOfBounds";
                onGreen = hit.collider.tag.ToLower().Contains("green");
                normal = hit.normal;
                return hit.point;
            }
            previous = next;
        }
        return previous;
    }

    private static Vector3 PointAt(Vector3 start, Vector3 velocity, float time)
    {
        return start + velocity * time + FireController.Gravity * (0.5f * time * time);
    }

    public GameObject GetBullet()
    {
        return shot;
    }

    /// <summary>
    /// Where the cannon was last put: its tee, where it fired from, then the bullet's resting place.
    /// </summary>
    public Vector3 GetBulletTransform()
    {
        return restPosition;
    }

    public CannonPlayerState getCannonPlayerState()
    {
        return GetComponent<CannonPlayerState>();
    }

    public bool IsFiring()
    {
        return firing;
    }
}
