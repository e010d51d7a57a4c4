/*
 * Base for actions: Start finds the object named GameController, and Run invokes the overridable
 * OnRun.
 */
using UnityEngine;
public class TransformAction : MonoBehaviour {
    protected GameController GameController;
    // Use this for initialization
    void Start()
    {
        GameController = GameObject.Find("GameController").GetComponent<GameController>();
    }
    public void Run() {
        OnRun();
    }

    protected virtual void OnRun() {}
}
