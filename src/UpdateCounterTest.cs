/*
 * Shows, on two UI texts, how many Update and FixedUpdate calls have run, each count's share of
 * both, and its average rate per second since the component was created.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpdateCounterTest : MonoBehaviour
{
    /// <summary>
    /// The start times are set when the component is created, so the rates are averages over its
    /// whole life rather than recent rates.
    /// </summary>
    private DateTime time_update = DateTime.Now;
    private DateTime time_fixedUpdate = DateTime.Now;

    private float updateCnt = 0;
    private float fixedUpdateCnt = 0;

    private float time_update_val = 0;
    private float time_fixedUpdate_val = 0;

    private float time_update_val_prev = 0;
    private float time_fixedUpdate_val_prev = 0;

    public Text onUpdateText;
    public Text onFixedUpdateText;

    void FixedUpdate()
    {
        if (onFixedUpdateText != null)
        {
            var span = DateTime.Now.Subtract(time_fixedUpdate).TotalSeconds;
            fixedUpdateCnt++;
            // With 50 fixed and 150 frame updates the share is 25%, and 50 calls over 2.5 seconds
            // print 0020; if onUpdateText is null, updateCnt stays 0 and this shows 100.
            onFixedUpdateText.text = string.Format("Fixed Update: {0}, {1}%, {2}/sec", fixedUpdateCnt.ToString("0000"),(fixedUpdateCnt/(fixedUpdateCnt+updateCnt)*100).ToString("00"),(fixedUpdateCnt/span).ToString("0000"));
        }
    }

    void Update()
    {
        if (onUpdateText != null)
        {
            var span = DateTime.Now.Subtract(time_update).TotalSeconds;
            updateCnt++;
            onUpdateText.text = string.Format("Update: {0}, {1}%, {2}/sec", updateCnt.ToString("0000"), (updateCnt / (fixedUpdateCnt + updateCnt) * 100).ToString("00"), (updateCnt / span).ToString("0000"));
        }
    }
}
