using UnityEngine;

/// <summary>
/// While something is inside the trigger, the controlled agent chases it. The chase target is
/// cleared on stop.
/// </summary>
public class FollowBulletAction : TriggerTransformAction
{
    public GameObject controlObject;

    protected override void OnRun()
    {
        if (_other == null || _source == null)
        {
            return;
        }
        var fire = controlObject.GetComponent<NavMeshAgentController>();
        if (fire == null)
        {
            return;
        }

        // Follows the collider that entered the trigger, not the trigger's source.
        fire.target = _other.transform;
    }

    protected override void OnStop(Collider other, GameObject source)
    {
        var fire = controlObject.GetComponent<NavMeshAgentController>();
        if (fire == null)
        {
            return;
        }

        // The target is cleared even if the agent was chasing something else.
        fire.target = null;
    }
}
