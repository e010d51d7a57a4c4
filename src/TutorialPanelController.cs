/*
 * Keeps a static Instance so other scripts can reach it, and toggles this object's Image. The
 * Image starts hidden in Start and is switched by Show and Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanelController : MonoBehaviour
{
    private Image _image;

    public static TutorialPanelController Instance
    {
        get; set;
    }
    
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Show and Hide read _image, so they rely on this Start having already run.
        _image = GetComponent<Image>();

        Hide();
    }

    public void Show()
    {
        if (_image.enabled == false)
        {
            _image.enabled = true;
        }
    }

    public void Hide()
    {
        if (_image.enabled)
        {
            _image.enabled = false;
        }
    }
}
