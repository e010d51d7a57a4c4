/*
 * Drives a cannon mounted on a cart: it finds the cart's Rigidbody by walking up to the ancestor
 * tagged Player, and each physics step it swaps the barrel collider and cannon body between dry
 * and in-water shapes, damps runaway motion and reports yards gained or lost toward the hole pin.
 * When the cart moves at minVelocityDetection or faster and is not firing, the camera is
 * unparented to watch it, and it is reattached after two slow seconds. Collisions decide hole
 * completion, out-of-bounds resets, the water flag and impact particles. The kinematic freeze from
 * ResetCollision lasts only until the next LateUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class CannonCollisonController : MonoBehaviour
{
    /// <summary>
    /// Speed at or above which the camera detaches to follow the cart, and below which time counts
    /// toward reattaching it.
    /// </summary>
    public float minVelocityDetection = 2f;
    Rigidbody _rigidBody;
    Transform originalLookAt;
    GameObject originalPosition;
    float elapsedTime;
    GameObject cannonBody;
    CapsuleCollider cannonBarrelCollider;
    Vector3 _cannonBarrelColliderCenter;
    float _cannonBarrelColliderHeight;

    /// <summary>
    /// Collider shape and body offset used in place of the values Start captures whenever isInWater
    /// is true; FixedUpdate applies them each step.
    /// </summary>
    Vector3 _cannonBarrelColliderCenterInWater = new Vector3(0, 0.06f, 1.75f);
    float _cannonBarrelColliderHeightInWater = 2.5f;
    Vector3 _cannonBodyLocalPosition;

    Vector3 _cannonBodyLocalPositionInWater = new Vector3(0, -1.1f, -0.5f);

    CannonFireController fireController;
    float elapsedVelocityTime;
    /// <summary>
    /// Cart position when the camera first detached; null means no yard tracking, and the
    /// slow-reattach branch clears it again.
    /// </summary>
    Vector3? originalLocation = null;
    float originalDistance = 0;
    GameObject waterEffect = null;
    public bool isInWater = false;
    public GameObject collisionParticleSystem;
    void Start()
    {
        // Children are found by name; if either is missing, FixedUpdate never swaps shapes and
        // ResetCollision skips that child.
        cannonBody = this.gameObject.transform.getAllChildrenByName("Cannon").Select(x => x.gameObject).FirstOrDefault();

        cannonBarrelCollider = this.gameObject.transform.getAllChildrenByName("CannonBarrel").Select(x => x.GetComponent<CapsuleCollider>()).FirstOrDefault();

        if (cannonBarrelCollider != null)
        {
            // The dry shape captured here is what every restore out of water goes back to.
            _cannonBarrelColliderCenter = cannonBarrelCollider.center;
            _cannonBarrelColliderHeight = cannonBarrelCollider.height;
        }

        if (cannonBody != null)
        {
            _cannonBodyLocalPosition = cannonBody.transform.localPosition;
        }
    }

    /// <summary>
    /// Restores the dry shape, removes the water effect and zeroes the cart's motion; LateUpdate
    /// turns isKinematic back off, so the freeze lasts only until then.
    /// </summary>
    public void ResetCollision()
    {
        if (isInWater)
        {
            isInWater = false;
            if (waterEffect != null)
                Destroy(waterEffect);
            // A child that Start did not find is skipped, as in FixedUpdate.
            if (cannonBarrelCollider != null && cannonBarrelCollider.center != _cannonBarrelColliderCenter)
            {
                cannonBarrelCollider.center = _cannonBarrelColliderCenter;
                cannonBarrelCollider.height = _cannonBarrelColliderHeight;
            }
            if (cannonBody != null && cannonBody.transform.localPosition != _cannonBodyLocalPosition)
            {
                cannonBody.transform.localPosition = _cannonBodyLocalPosition;
            }
        }

        if (_rigidBody != null)
        {
            _rigidBody.velocity = Vector3.zero;
            _rigidBody.angularVelocity = Vector3.zero;

            _rigidBody.isKinematic = true;
        }
    }

    /// <summary>
    /// Places the cart 4 units above the point recorded at camera detach; does nothing once the
    /// camera has reattached and cleared that point.
    /// </summary>
    public void BackToOriginalPosition()
    {
        if (originalLocation != null)
        {
            var liftedLocation = originalLocation.Value;
            liftedLocation.y += 4;
            _rigidBody.transform.position = liftedLocation;
        }
    }

    void FixedUpdate()
    {

        if (fireController == null)
        {
            fireController = GetComponent<CannonFireController>();
        }

        if (isInWater && cannonBarrelCollider != null && cannonBody != null)
        {
            if (cannonBarrelCollider.center != _cannonBarrelColliderCenterInWater)
            {
                cannonBarrelCollider.center = _cannonBarrelColliderCenterInWater;
                cannonBarrelCollider.height = _cannonBarrelColliderHeightInWater;
            }
            if (cannonBody.transform.localPosition != _cannonBodyLocalPositionInWater)
            {
                cannonBody.transform.localPosition = _cannonBodyLocalPositionInWater;
            }

            // Destroyed objects compare equal to null in Unity, so after a Destroy a fresh effect
            // is spawned; otherwise the existing one follows the cannon.
            if (waterEffect == null)
            {
                waterEffect = Instantiate(GameController.Instance.CannonWaterEffect, this.transform.position, new Quaternion());
            }
            else {
                waterEffect.transform.position = this.transform.position;
            }

        }
        else if (!isInWater && cannonBarrelCollider != null && cannonBody != null)
        {
            if (waterEffect != null)
                Destroy(waterEffect);

            if (cannonBarrelCollider.center != _cannonBarrelColliderCenter)
            {
                cannonBarrelCollider.center = _cannonBarrelColliderCenter;
                cannonBarrelCollider.height = _cannonBarrelColliderHeight;
            }
            if (cannonBody.transform.localPosition != _cannonBodyLocalPosition)
            {
                cannonBody.transform.localPosition = _cannonBodyLocalPosition;
            }
        }

        if (_rigidBody == null)
        {
            // Retried every step until an ancestor tagged Player, the object itself included, is
            // found.
            var cart = GetParentObjectByTag(this.gameObject, "Player");
            if (cart != null)
            {
                _rigidBody = cart.GetComponent<Rigidbody>();
            }
        }

        if (_rigidBody != null)
        {
            var cameraController = GetComponent<CannonFireController>().cannonCamera.GetComponent<MainCameraController>();


            // While a bullet exists, the cart's velocity is scaled to almost zero each step,
            // holding it in place.
            if (fireController.GetBullet() != null)
            {
                _rigidBody.velocity *= 0.00001f;
            }

            // Counts continuous time above speed 20; after more than 15 seconds the cart is nearly
            // stopped and the cannon is moved to the bullet's transform, while any slower step
            // restarts the count.
            if (_rigidBody.velocity.magnitude > 20)
            {
                elapsedVelocityTime += Time.deltaTime;

                if (elapsedVelocityTime > 15 && GetComponent<CannonFireController>() != null)
                {
                    _rigidBody.velocity = (_rigidBody.velocity * 0.00001f);
                    //reset position 
                    this.transform.position = GetComponent<CannonFireController>().GetBulletTransform();
                    elapsedVelocityTime = 0;
                }
            }
            else {
                elapsedVelocityTime = 0;
            }

            //get how much it travelled back
            // Not while the cart rides on what its bullet stuck to.
            if (originalLocation != null && _rigidBody.transform.parent == null)
            {
                // A gain means the cart is now closer to the pin than at the recorded start.
                var distancenow = Vector3.Distance(_rigidBody.transform.position, GameController.Instance.GetHolePinPosition());

                //change it to yards
                var diffYards = Math.Ceiling(Convert.ToDouble(originalDistance - distancenow) * 1.0936d);


                // Example: a start 50 units from the pin and 45 now gives 5 × 1.0936 = 5.47,
                // ceiling 6, so "Gain of 6 Yards" with the panel shown; 52 now gives −2.19,
                // ceiling −2, so "Loss of 2 Yards" is written but the panel hides.
                if (diffYards <= -3 || diffYards >= 3)
                {
                    if (!GameController.Instance.looseCannonPanel.activeInHierarchy)
                        GameController.Instance.looseCannonPanel.SetActive(true);
                }
                else if (diffYards > -3 && diffYards < 3 && GameController.Instance.looseCannonPanel.activeInHierarchy)
                {
                    GameController.Instance.looseCannonPanel.SetActive(false);
                }

                // Zero yards clears the text and hides the panel, whatever the branch above chose.
                if (diffYards != 0)
                {
                    GameController.Instance.looseCannonYardCalculation.text = string.Format("{0} of {1} Yards", diffYards < 0 ? "Loss" : "Gain", diffYards < 0 ? (diffYards * -1) : diffYards);
                }
                else
                {
                    GameController.Instance.looseCannonYardCalculation.text = string.Empty;
                    GameController.Instance.looseCannonPanel.SetActive(false);
                }

            }
            else if (GameController.Instance.looseCannonYardCalculation.text != string.Empty)
            {
                // Outside tracking, the text is cleared once and the panel hidden, so this does
                // not repeat every step.
                GameController.Instance.looseCannonYardCalculation.text = string.Empty;
                GameController.Instance.looseCannonPanel.SetActive(false);
            }

            // Runs only on the step the camera is detached, since unparenting it makes the parent
            // check fail afterwards; it saves the camera's position object and look-at target so
            // the reattach branch can restore them.
            if (_rigidBody.velocity.magnitude >= minVelocityDetection && cameraController != null && cameraController.transform.parent != null && !fireController.IsFiring())
            {
                cameraController.transform.parent = null;

                originalPosition = cameraController.CameraPosition;
                var source = cameraController.gameObject.GetComponent<SmoothLookAt>();
                originalLookAt = source.Target;
                source.Target = _rigidBody.transform;

                cameraController.CameraPosition = null;

                elapsedTime = 0;
                var target = cameraController.gameObject.transform.position + (cameraController.gameObject.transform.forward * -10f) + (cameraController.gameObject.transform.up * 10f);
                // A single MoveTowards step toward a point 10 back and 10 up, so the camera shifts
                // at most Extensions.deltaTimeScaled() × 0.5 here.
                cameraController.gameObject.transform.position = Vector3.MoveTowards(cameraController.gameObject.transform.position, target, Extensions.deltaTimeScaled() * 0.5f);

                // Only the first detach records the start point and its pin distance for the yard
                // count.
                if (originalLocation == null)
                {
                    originalLocation = _rigidBody.transform.position;
                    originalDistance = Vector3.Distance(originalLocation.GetValueOrDefault(), GameController.Instance.GetHolePinPosition());
                }

            }
            else if (_rigidBody.velocity.magnitude < minVelocityDetection && cameraController != null && cameraController.transform.parent == null)
            {

                // The early return also skips the splat timer at the end of this method, so the
                // splat cooldown pauses during these two seconds.
                elapsedTime += Time.deltaTime;

                if (elapsedTime < 2)
                    return;

                // Reattaching restores the saved target and position and ends yard tracking.
                cameraController.transform.parent = _rigidBody.transform;
                var source = cameraController.gameObject.GetComponent<SmoothLookAt>();
                source.Target = originalLookAt;
                cameraController.CameraPosition = originalPosition;
                originalLocation = null;
                originalDistance = 0;
            }
        }

        splatElaspedTime += Time.deltaTime;
    }

    /// <summary>
    /// Clears the kinematic freeze set by ResetCollision after that frame's updates.
    /// </summary>
    private void LateUpdate()
    {
        if (_rigidBody != null && _rigidBody.isKinematic)
        {
            _rigidBody.isKinematic = false;
        }
    }

    /// <summary>
    /// Shifts each angle by 360 at most once, so inputs from −540 to 540 end within −180..180; for
    /// example, 270 becomes −90, but 600 becomes 240.
    /// </summary>
    private Vector3 normalizeRotationVector(Vector3 r)
    {
        if (r.x > 180)
        {
            r.x -= 360;
        }
        else if (r.x < -180)
        {
            r.x += 360;
        }
        if (r.y > 180)
        {
            r.y -= 360;
        }
        else if (r.y < -180)
        {
            r.y += 360;
        }
        if (r.z > 180)
        {
            r.z -= 360;
        }
        else if (r.z < -180)
        {
            r.z += 360;
        }
        return r;
    }

    /// <summary>
    /// Walks upward from the given object, itself included, and returns the first object with the
    /// tag, or null past the root.
    /// </summary>
    private GameObject GetParentObjectByTag(GameObject parent, string tag)
    {
        while(parent != null && parent.tag != tag)
        {
            parent = parent.transform.parent == null ? null : parent.transform.parent.gameObject;
        }
        return parent;
    }

    public List<int> collidingIds = new List<int>();
    void OnCollisionEnter(Collision collision)
    {
        // A hole contact wins over out of bounds, which wins over water; both early exits skip the
        // water update and the splat.
        var hole = collision.contacts.Any(x => x.otherCollider.tag == "Hole");
        if (hole)
        {
            GameController gameController = GameObject.Find("GameController").GetComponent<GameController>();
            gameController.HoleOver(this.gameObject);
            return;
        }
        else if (collision.contacts.Any(x => x.otherCollider.tag == "OutOfBounds"))
        {
            Debug.Log(string.Format("Cannon OUT OF BOUNDS!"));
            _rigidBody.velocity = (_rigidBody.velocity * 0.00001f);
            //reset position 
            this.transform.position = GetComponent<CannonFireController>().GetBulletTransform();
            elapsedVelocityTime = 0;
            return;
        }

        // Any collision without a water contact clears the flag, so touching other ground ends the
        // water shape on the next FixedUpdate.
        isInWater = collision.contacts.Any(x => x.otherCollider.tag == "Water");

          splat(collision);
    }

    /// <summary>
    /// Returns the squared speed, so splat's 0.1 threshold means a speed of about 0.32.
    /// </summary>
    public float getVelocity()
    {
        if (_rigidBody == null)
            return 0;
        return _rigidBody.velocity.sqrMagnitude;
    }

    /// <summary>
    /// Seconds since the last splat, advanced in FixedUpdate; splat needs at least 0.3.
    /// </summary>
    float splatElaspedTime = 0;
    private void splat (Collision collision)
    {
        if (splatElaspedTime < 0.3f || collisionParticleSystem == null || getVelocity() < 0.1f || isInWater)
            return;

        splatElaspedTime = 0;

        var contactPoint = collision.contacts.FirstOrDefault();
        // For a contact normal pointing straight up this gives (0, 180, 0): −90 + 90 from right,
        // 90 + 90 from forward and 0 from up.
        var splatAngles = new Vector3(Vector3.Angle(contactPoint.normal, Vector3.right) * -1 + 90, Vector3.Angle(contactPoint.normal, Vector3.forward) + 90, Vector3.Angle(contactPoint.normal, Vector3.up));
        GameObject splat = Instantiate(collisionParticleSystem, contactPoint.thisCollider.ClosestPointOnBounds(contactPoint.point), Quaternion.Euler(splatAngles));

        // Parenting to the hit object makes the splat move with it until it is destroyed after 6
        // seconds.
        splat.transform.parent = contactPoint.otherCollider.gameObject.transform;

        // A relative speed of 6 gives 0.2, raised to the 0.4 floor; 45 gives 1.5. The volume uses
        // the same ratio without the floor.
        var scale = collision.relativeVelocity.magnitude / 30;
        if (scale < 0.4f)
            scale = 0.4f;
        splat.transform.localScale *= scale;
        var sound = splat.GetComponentInChildren<AudioSource>();
        if (sound != null)
        {
            sound.volume *= collision.relativeVelocity.magnitude / 30;
        }

        Destroy(splat, 6f);
    }

    // When a collision ends this function is called.
    void OnCollisionExit(Collision collision)
    {
    }

}
