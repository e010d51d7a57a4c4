/*
 * Keeps the panel's anchors fitted to a screen rectangle, which GetSafeArea returns as the full
 * screen. FixedUpdate compares it with the last applied rectangle and reapplies it only on change.
 * ApplySafeArea divides the pixel corners by the screen size to get 0–1 anchors.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCanvasBounds : MonoBehaviour 
{
    public RectTransform canvas, panel;
    /// <summary>
    /// A zero-size rect never equals a real screen rect, so the first FixedUpdate applies the area.
    /// </summary>
    private Rect lastSafeArea = new Rect(0,0,0,0);

    private Rect GetSafeArea() {
        var x = 0f;
        var y = 0f;
        var w = Screen.width;
        var h = Screen.height;

        return new Rect(x,y,w,h);
    }

	void Start () 
    {
    }

    void ApplySafeArea (Rect area) {
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }
	
	void FixedUpdate () 
    {
        var safeArea = this.GetSafeArea();

        if (safeArea != this.lastSafeArea)
        {
            this.ApplySafeArea(safeArea);
        }
	}
}
