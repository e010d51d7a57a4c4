using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's panel; PointToPin fills in the yards left to the pin.
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    public Text yardsText;

    public int YRDSToPIN
    {
        set
        {
            yardsText.text = value.ToString();
        }
    }
}
