/*
 * Runs TriggerTransformAction entries when colliders enter or leave this trigger, choosing them by
 * the other collider's tag.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


[System.Serializable]
public class CollisionAction {
    public TriggerTransformAction action;
    public string tag;
} 

public class TriggerActions : MonoBehaviour
{

    public List<CollisionAction> CollisionActions = new List<CollisionAction>();

    void OnTriggerEnter(Collider other)
    {

        // Tags match ignoring case, null entries and entries without an action are skipped, and
        // every match runs in list order.
        CollisionActions.Where(x => x != null && x.tag.ToLower() == other.tag.ToLower() && x.action != null).ToList().ForEach(a => {
            a.action.Run(other, this.gameObject);
        });
    }

    private void OnTriggerExit(Collider other)
    {
        // Same selection as on enter, calling Stop instead of Run.
        CollisionActions.Where(x => x != null && x.tag.ToLower() == other.tag.ToLower() && x.action != null).ToList().ForEach(a => {
            a.action.Stop(other, this.gameObject);
        });
    }
}
