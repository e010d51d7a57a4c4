/*
 * Turns the object each late frame to face the main camera, after other scripts have moved it for
 * that frame. Any axis whose freeze flag is set keeps the Euler angle captured in Start instead.
 * Nothing happens while no main camera exists.
 */
using UnityEngine;

public class BillboardTarget : MonoBehaviour
{
    public bool freezeX = false;
    public bool freezeY = false;
    public bool freezeZ = false;

    private Vector3 _originalRotation;

    // Use this for initialization
    void Start()
    {
        // Captured once, so frozen axes hold the starting orientation, not the previous frame's.
        _originalRotation = transform.rotation.eulerAngles;
    }

    void LateUpdate()
    {
        if (Camera.main == null)
        {
            return;
        }

        var cameraPosition = Camera.main.transform.position;
        Vector3 direction = (cameraPosition - transform.position).normalized;
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        Vector3 eulerAngles = lookRotation.eulerAngles;

        if (this.freezeX)
        {
            eulerAngles.x = this._originalRotation.x;
        }

        if (this.freezeY)
        {
            eulerAngles.y = this._originalRotation.y;
        }

        if (this.freezeZ)
        {
            eulerAngles.z = this._originalRotation.z;
        }

        transform.rotation = Quaternion.Euler(eulerAngles);
    }
}
