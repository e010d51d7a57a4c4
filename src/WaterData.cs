/*
 * On start, this adds the direct children tagged Respawn to respawnPositions, keeping any entries
 * set in the inspector.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterData : MonoBehaviour
{
    public List<Transform> respawnPositions;

    // Use this for initialization
    void Start()
    {
        SetChildrenByTag(transform, "Respawn");
    }

    void SetChildrenByTag(Transform parent, string tag)
    {
        if (respawnPositions == null)
        {
            // A list is created here when none was assigned, so the adds below work.
            respawnPositions = new List<Transform>();
        }

        if (parent != null)
        {

            foreach (Transform child in parent)
            {
                // Only direct children are scanned, and the instance-id check skips transforms
                // already in the list.
                if (child.tag == tag && !respawnPositions.Any(x => x.GetInstanceID() == child.GetInstanceID()))
                {
                    respawnPositions.Add(child.gameObject.transform);
                }
            }
        }
               
    }

}
