/*
 * While the fox controller holds no bullet, the collider that starts this action becomes its
 * target and stopping the action clears it; once hasBullet is set, neither step touches the
 * target.
 */
using UnityEngine;

public class AnimalFollowBulletAction : TriggerTransformAction
{
    public FoxObstacleController controlObject;
    protected override void OnRun()
    {
        if (_other == null || _source == null) return;

        if (controlObject == null || controlObject.ToString() == "null") return;

        if (controlObject.hasBullet)
        {
            return;
        }
        controlObject.target = _other.transform;
    }

    protected override void OnStop(Collider other, GameObject source)
    {
        if ( controlObject == null || controlObject.ToString() == "null") return;

        if (controlObject.hasBullet)
        {
            return;
        }
        controlObject.target = null;
    }
}
