using UnityEngine;

/// <summary>
/// The power and accuracy gauge; the tutorial points at it with its hand.
/// </summary>
public class GuageController : QUARENEXBaseMonoBehaviour<GuageController>
{
    public GameObject HelpTutorialHand;
}
