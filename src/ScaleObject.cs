/*
 * After each frame, this sets the object's uniform scale to the portrait or landscape factor when
 * the screen orientation flips.
 */
using UnityEngine;

public class ScaleObject : MonoBehaviour {

    public float landscape = 1f;
    public float portrait = 0.5f;
    /// <summary>
    /// Starts true, so a landscape start keeps its scene scale; scale is set only on a change, and
    /// a square screen counts as landscape.
    /// </summary>
    private bool isLandscape = true;

    // Update is called once per frame
    void LateUpdate () {
        if (Screen.height > Screen.width && isLandscape) {

            isLandscape = false;
            transform.localScale = new Vector3 (portrait, portrait, portrait);

        }

        //landscape
        else if (Screen.width >= Screen.height && !isLandscape)
        {

            isLandscape = true;
            transform.localScale = new Vector3 (landscape, landscape, landscape);
        }
    }

}
