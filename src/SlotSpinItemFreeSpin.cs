/*
 * Free-spin reel item whose caption SpinWinController hides once won.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotSpinItemFreeSpin : SlotSpinItem
{
    public Text captionText;
}
