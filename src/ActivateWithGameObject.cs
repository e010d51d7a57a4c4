/*
 * Each LateUpdate, copies whether WatchObject is active in the hierarchy onto ControlObject, and
 * does nothing while either one is unset.
 */
using UnityEngine;

public class ActivateWithGameObject : MonoBehaviour
{
    public GameObject WatchObject;
    public GameObject ControlObject;

    void LateUpdate()
    {
        if(this.ControlObject != null && WatchObject != null)
        {
            this.ControlObject.gameObject.SetActive(WatchObject.activeInHierarchy);
        }
    }
}
