/*
 * When the trigger action runs with both a collider and a source, the fox controller attacks the
 * collider's object and is then switched to its run action; stopping changes nothing.
 */
using UnityEngine;

public class AnimalAttackBulletAction : TriggerTransformAction
{
    public FoxObstacleController controlObject;
    protected override void OnRun()
    {
        if (_other == null || _source == null)            
            return;
        if (controlObject == null || controlObject.ToString() == "null") return;
        controlObject.Attack(_other.gameObject);
        controlObject.SetAction(FoxObstacleController.animalActions.SetToRun);
            
    }

    protected override void OnStop(Collider other, GameObject source)
    {
        if (controlObject == null || controlObject.ToString() == "null") return;
    }
}
