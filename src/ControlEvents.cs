/*
 * Holds a PowerControl reference and an empty meter-button click handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlEvents : MonoBehaviour
{
    public PowerControl PowerControl;

    public void OnMeterButtonClick()
    {
        
    }

}
