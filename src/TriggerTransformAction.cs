/*
 * Trigger-driven action: Run stores the collider and source in fields for OnRun, and Stop passes
 * them to OnStop before clearing the fields.
 */
using UnityEngine;
public class TriggerTransformAction : TransformAction {
    protected Collider _other;
    protected GameObject _source;

    public void Run(Collider other, GameObject source) {
        this._other = other;
        this._source = source;
        OnRun();
    }

    public void Stop(Collider other, GameObject source) {
        OnStop(other, source);
        this._other = null;
        this._source = null;
    }

    /// <summary>
    /// Empty override, so the behaviour comes from subclasses.
    /// </summary>
    protected override void OnRun() { }

    protected virtual void OnStop(Collider other, GameObject source) { }
}
