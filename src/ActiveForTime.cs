/*
 * Keeps its GameObject shown for TotalMilliseconds of wall-clock time. Show activates it and
 * records the start time, and LateUpdate hides it once that much time has passed.
 */
using System;
using UnityEngine;

public class ActiveForTime : MonoBehaviour
{
    public int TotalMilliseconds = 5000;

    /// <summary>
    /// MaxValue while hidden makes the elapsed time negative, so an object switched on without Show
    /// is never hidden by the timer.
    /// </summary>
    private DateTime StartTime = DateTime.MaxValue;

    // Update is called once per frame
    void LateUpdate()
    {
        if (this.gameObject.activeInHierarchy)
        {
            // Uses DateTime.Now, so Time.timeScale and game pauses do not stretch the display
            // time.
            if(DateTime.Now.Subtract(StartTime).TotalMilliseconds >= TotalMilliseconds)
            {
                this.Hide();
            }
        }
    }

    public void Show()
    {
        if (!this.gameObject.activeInHierarchy)
        {
            StartTime = DateTime.Now;
            this.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (this.gameObject.activeInHierarchy)
        {
            StartTime = DateTime.MaxValue;
            this.gameObject.SetActive(false);
        }
    }
}
