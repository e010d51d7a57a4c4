/*
 * Blinks ToggleItem: it stays active for secondsOn, then inactive for secondsOff, and repeats,
 * timed with Extensions.deltaTimeScaled.
 */
using UnityEngine;

public class ToggleActiveByTime : MonoBehaviour {

    public GameObject ToggleItem;
    public float secondsOn = 2;
    public float secondsOff = 2;
    float elaspedTime = 0;
    // Use this for initialization
    void Start () 
    {
    
    }
	// Update is called once per frame
	void LateUpdate () 
    {
        elaspedTime += Extensions.deltaTimeScaled();
        // The timer restarts at each switch, so each phase is measured from its own start.
        if (ToggleItem.activeInHierarchy && elaspedTime >= secondsOn)
        {
            elaspedTime = 0;
            ToggleItem.SetActive(false);
        }
        else if (!ToggleItem.activeInHierarchy && elaspedTime >= secondsOff)
        {
            elaspedTime = 0;
            ToggleItem.SetActive(true);
        }
    }
}
