/*
 * Handles a fireball's collisions. Touching water spawns a water effect and destroys the fireball
 * at once, without its normal destroy effect. The first other collision schedules destruction
 * after a random delay and asks the sibling splat controller to splat. OnDestroy spawns the
 * destroy effect, if still set, at the fireball's position for 3 seconds.
 */
using UnityEngine;

public class FireballController : MonoBehaviour
{
    public GameObject destroyEffect;
    public GameObject waterEffect;
    public bool hasCollided { get; set; }

    private CollisionSplatController splatController;

    public float DestroyAfterCollMin = 1f;
    public float DestroyAfterCollMax = 3f;

    // Use this for initialization
    void Start()
    {
        splatController = GetComponent<CollisionSplatController>();
    }

    void OnDestroy()
    {
        if (destroyEffect != null)
        {
            GameObject spawn = Instantiate(destroyEffect);
            spawn.transform.position = transform.position;

            Destroy(spawn, 3f);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (splatController == null)
        {
            splatController = GetComponent<CollisionSplatController>();
        }

        foreach (var contact in collision.contacts)
        {
            //Destroy on Water
            if (contact.otherCollider.tag == "Water")
            {
                if (waterEffect != null)
                {
                    GameObject spawn = Instantiate(waterEffect, contact.point, Quaternion.Euler(-90, 0, 0));
                    Destroy(spawn, 3f);
                }

                // Clearing the prefab keeps OnDestroy from spawning the regular destroy effect on
                // a water hit.
                destroyEffect = null;
                Destroy(gameObject);
            }
            else if (!hasCollided)
            {
                //Randomized destroy time
                float randomSeconds = Random.Range(DestroyAfterCollMin, DestroyAfterCollMax);
                Destroy(gameObject, randomSeconds);


                if (splatController != null)
                {
                    splatController.splat(collision, contact);
                }

            }
        }
        // This is set only after all contacts are handled, so every contact of the first collision
        // schedules destruction and calls splat. The splat controller's 0.2 s throttle lets at
        // most one of those calls spawn a splat.
        hasCollided = true;
    }


}
