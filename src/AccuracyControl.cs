using UnityEngine;

/// <summary>
/// The accuracy meter: its PowerControl runs after the power is locked (AccuracyArc shows it), and
/// the tutorial labels its ends.
/// </summary>
public class AccuracyControl : QUARENEXBaseMonoBehaviour<AccuracyControl>
{
    public PowerControl powerControl;
    public GameObject helpLabels;

    public void ShowHelpLabels()
    {
        helpLabels.SetActive(true);
    }

    public void HideHelpLabels()
    {
        helpLabels.SetActive(false);
    }
}
