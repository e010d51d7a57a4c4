using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stroke count on screen.
/// </summary>
public class TextController : MonoBehaviour
{
    public Text strokeText;

    public void SetStroke(int stroke)
    {
        strokeText.text = stroke.ToString();
    }
}
