/*
 * Sticks this object to whatever it hits when the hit object's tag is listed, and reports the new
 * parent to a player state. Contacts are scanned in order, and the first contact with a listed tag
 * that is not already the immediate parent is used and ends the scan. A contact with an unlisted
 * tag detaches the object instead, but only when it carries an AssociatedPlayerState with a player
 * state set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AttachToObject : MonoBehaviour
{
    /// <summary>
    /// Compared exactly against the hit object's tag; an empty list means no contact ever
    /// reparents.
    /// </summary>
    public List<string> lookForTag = new List<string>();

    // Use this for initialization
    void Start()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        // Captured once before any reparenting, so it describes the old hierarchy; index 0 is the
        // immediate parent.
        List<GameObject> allParents = getAllParents();
        //Loop through all collisions to detect the last one
        foreach (ContactPoint contact in collision.contacts)
        {

            // Take(1) limits the check to the immediate parent, so hitting a further ancestor
            // still reparents.
            if (lookForTag.Any(x => contact.otherCollider.gameObject.tag == x) && !allParents.Take(1).Any(x => x.GetInstanceID() == contact.otherCollider.gameObject.GetInstanceID()))
            {
                //Unparent the object before changing the parent, ex of why this is important: Shoting over the object of another player
                transform.parent = null;

                //Set the parent to the transform of the detected hit object
                AttachToObjectLocation attachToObjectLocation = contact.otherCollider.gameObject.GetComponent<AttachToObjectLocation>();
                Transform parentTransform = contact.otherCollider.gameObject.transform;
                if (attachToObjectLocation != null && attachToObjectLocation.parent != null)
                {
                    parentTransform = attachToObjectLocation.parent;
                }

                transform.parent = parentTransform;

                AssociatedPlayerState associatedPlayerState = GetComponent<AssociatedPlayerState>();
                if (associatedPlayerState != null && associatedPlayerState.playerState != null)
                {
                    associatedPlayerState.playerState.MoveToParent = parentTransform;
                }
                else
                {
                    // With no AssociatedPlayerState, the old ancestors are searched from nearest
                    // outward, and only the first CannonPlayerState found gets the new parent.
                    allParents.Select(x => x.GetComponent<CannonPlayerState>()).Where(x => x != null).Take(1).ToList()
                    .ForEach(x => { x.MoveToParent = parentTransform; });
                }
                break;
            }

            // Runs for contacts the first branch skipped; detaching needs both an unlisted tag and
            // a current parent.
            if (transform.parent != null && !lookForTag.Any(x => contact.otherCollider.gameObject.tag == x))
            {
                AssociatedPlayerState associatedPlayerState = GetComponent<AssociatedPlayerState>();
                if (associatedPlayerState != null && associatedPlayerState.playerState != null)
                {
                    transform.parent = null;
                    associatedPlayerState.playerState.MoveToParent = null;
                }
            }
        }
    }

    private List<GameObject> getAllParents()
    {
        List<GameObject> gameObjects = new List<GameObject>();
        Transform parentTransform = transform.parent;
        while (parentTransform != null)
        {
            gameObjects.Add(parentTransform.gameObject);

            parentTransform = parentTransform.parent;
        }
        return gameObjects;
    }
}
