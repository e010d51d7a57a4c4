/*
 * When the trigger action runs, points the NavMeshAgentController on controlObject at the other
 * object; when it stops, clears that target. Both steps do nothing if controlObject has no such
 * controller.
 */
using UnityEngine;

public class FollowBulletAction : TriggerTransformAction
{
    public GameObject controlObject;

    protected override void OnRun()
    {
        if (_other == null || _source == null)
        {
            return;
        }
        var agent = controlObject.GetComponent<NavMeshAgentController>();
        if (agent == null)
        {
            return;
        }

        agent.target = _other.transform;
    }

    protected override void OnStop(Collider other, GameObject source)
    {
        var agent = controlObject.GetComponent<NavMeshAgentController>();
        if (agent == null)
        {
            return;
        }

        agent.target = null;
    }
}
