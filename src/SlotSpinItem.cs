/*
 * Slot entry whose panel Image can be tinted to mark a win and later restored to the colour it had
 * at Start; isWin records whether the tint is on.
 */
using UnityEngine;
using UnityEngine.UI;
public class SlotSpinItem : MonoBehaviour {
    public bool isWin { get; private set; }
    public Image image;
    public string Title;
    Image panelImage;
    public float Quantity = 1;
    Color defaultColor;
    public float scaleImageMultiplier = 1;
	// Use this for initialization
	void Start () {
        panelImage = GetComponent<Image>();
        defaultColor = panelImage.color;
        OnStart();       
	}

    /// <summary>
    /// Subclasses override this for extra setup, and it runs after the default colour has been
    /// cached.
    /// </summary>
    protected virtual void OnStart() {
        isWin = false;
    }

    public void SetActiveColor(Color color) {
        panelImage.color = color;
        isWin = true;
    }

    /// <summary>
    /// Restores the colour only while tinted, so a second call does nothing.
    /// </summary>
    public void ResetColor() {
        if (isWin) {
            panelImage.color = defaultColor;
            isWin = false;
        }
    }
}
