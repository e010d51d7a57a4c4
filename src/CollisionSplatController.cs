/*
 * Spawns a splatter prefab where this rigidbody strikes another collider, rate-limited by a timer
 * that FixedUpdate advances and splat resets. A caller hands splat a collision and one of its
 * contacts; splat filters out flagpoles and hits that come too soon or too slowly, then places,
 * parents, sounds and scales the splat and schedules its removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionSplatController : MonoBehaviour
{
    /// <summary>
    /// Time since the last splat; it starts at 0, so no splat can happen until 0.2 has accumulated.
    /// </summary>
    float splatElaspedTime;
    Rigidbody _rigidBody;
    public GameObject splatter = null;



    // Use this for initialization
    void Start()
    {
        _rigidBody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        splatElaspedTime += Extensions.deltaTimeScaled();
    }

    /// <summary>
    /// Returns the squared speed, so the 0.1 threshold in splat matches a speed of about 0.32. The
    /// rigidbody is fetched lazily in case splat runs before Start.
    /// </summary>
    public float getVelocity()
    {
        if (_rigidBody == null)
        {
            _rigidBody = GetComponent<Rigidbody>();
        }

        return _rigidBody.velocity.sqrMagnitude;
    }

    public void splat(Collision collisionObject, ContactPoint contact)
    {
        CollidingObject info = new CollidingObject()
        {
            gameObject = gameObject, //The object hitting something
            hitGameObject = contact.otherCollider.gameObject, //Object being hit
            closestPointOnBounds = contact.thisCollider.ClosestPointOnBounds(contact.point),
            contactNormal = contact.normal,
            contactPoint = contact.point,
            relativeVelocity = collisionObject.relativeVelocity
        };

        // Case-insensitive substring test; any hit object whose name contains flagpole gets no
        // splat.
        if (info.hitGameObject.name.ToLower().Contains("flagpole"))
        {
            return;
        }
        
        if (splatElaspedTime < 0.2f || splatter == null || getVelocity() < 0.1f)
        {
            return;
        }




   

        splatElaspedTime = 0;
        // Turns the prefab's right axis to lie along the contact normal.
        Quaternion rotation = Quaternion.FromToRotation(Vector3.right, info.contactNormal.normalizeRotationVector());
        GameObject splat = Instantiate(splatter, info.closestPointOnBounds, rotation);
        splat.transform.parent = info.hitGameObject.transform;

        if (!GameSettings.MuteSoundEffects)
        {
            List<AudioSource> sounds = splat.getAllChildComponents<AudioSource>();
            if (sounds != null && sounds.Count > 0)
            {
                sounds.ForEach(x => x.Play());
            }
        }

        //Adjust scale and volume by the relative velocity of the collision
        float scale = info.relativeVelocity.magnitude / 30f;
        // Example: a relative speed of 15 gives 0.5, while a speed of 6 gives 0.2, raised to the
        // 0.4 floor.
        if (scale < 0.4f)
        {
            scale = 0.4f;
        }
        splat.transform.localScale *= scale;
        AudioSource splatSound = splat.GetComponentInChildren<AudioSource>();
        if (splatSound != null)
        {
            // The volume uses the unclamped ratio, so a speed of 6 scales volume by 0.2 even
            // though the scale stays at 0.4.
            splatSound.volume *= info.relativeVelocity.magnitude / 30f;
        }

        Destroy(splat, 6);
    }


}
