/*
 * Fires a projectile when Fire is called, but only if at least Rate seconds have passed since the
 * last shot; Update accumulates that time. Each shot spawns the bullet prefab and a burst effect
 * at firePosition. It then sets the velocity of the first Rigidbody found in the bullet hierarchy
 * and schedules both objects for destruction.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusPlayFireController : MonoBehaviour
{
    public Transform firePosition;
    public GameObject bulletPrefab;
    public GameObject CannonBurstPrefab;

    private float elaspedTime = 0;
    public float Rate = 2;

    // Update is called once per frame
    void Update()
    {
        this.elaspedTime += Time.deltaTime;
    }

    public void Fire()
    {
        // Elapsed time starts at 0, so the first shot also needs Rate seconds after the component
        // starts.
        if (this.elaspedTime < this.Rate)
            return;

        this.elaspedTime = 0;

        try
        {
            GameObject projectile = Instantiate(this.bulletPrefab, this.firePosition.transform.position, this.firePosition.transform.rotation);
            GameObject cannonFire = Instantiate(CannonBurstPrefab, this.firePosition.transform.position, this.firePosition.transform.rotation);

            var rigidBody = findRigidBody(projectile.transform);
            var rigidBodyList = findAllRigidBody(projectile.transform);
            // Speed is the bullet's power plus the number of Rigidbodies in its hierarchy minus
            // one; with power 250 and three bodies the first body moves at 252 along the
            // projectile's forward.
            rigidBody.velocity = projectile.transform.forward * (projectile.GetComponent<BonusPlayBulletController>().power + (rigidBodyList.Count - 1));

            Destroy(projectile, 7);
            Destroy(cannonFire, 3);
        }
        finally
        {
        }
    }

    /// <summary>
    /// Depth-first search that returns the Rigidbody on this transform, else the first one found
    /// among its descendants, else null.
    /// </summary>
    private Rigidbody findRigidBody(Transform currentTransform)
    {
        var rigidBody = currentTransform.gameObject.GetComponent<Rigidbody>();

        if (rigidBody != null)
        {
            return rigidBody;
        }

        foreach (Transform child in currentTransform)
        {
            rigidBody = findRigidBody(child);
            if(rigidBody != null)
            {
                break;
            }
        }

        return rigidBody;
    }

    private List<Rigidbody> findAllRigidBody(Transform currentTransform)
    {
        var rigidBodyList = new List<Rigidbody>();

        var rigidBody = currentTransform.gameObject.GetComponent<Rigidbody>();
        if (rigidBody != null)
        {
            rigidBodyList.Add(rigidBody);
        }

        foreach (Transform child in currentTransform)
        {
            rigidBodyList.AddRange(findAllRigidBody(child));
        }

        return rigidBodyList;
    }
}
