/*
 * Rate-limits reward-ad requests. CanRequest<T> allows RewardAdController or RewardAdEarnBullet
 * only when its instance exists, no blocking ad is running, and more than five seconds have passed
 * since that type was last allowed; each allowed request records the current time. IsAdRunning
 * reports the running state, and PauseGame and ResumeGame move Time.timeScale between a tiny value
 * and 1. AdResources holds the iOS and Android ad unit ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdController
{
    /// <summary>
    /// Created on the first CanRequest call; MinValue marks a type that has never been allowed.
    /// </summary>
    static Dictionary<Type, DateTime> _lastValidRequests;

    /// <summary>
    /// Near zero rather than zero; ResumeGame recognises a pause only by this exact value.
    /// </summary>
    const float pauseTimeScaleValue = 0.0001f;

    public static bool CanRequest<T>()
    {
        if (_lastValidRequests == null)
        {
            _lastValidRequests = new Dictionary<Type, DateTime>();
            _lastValidRequests.Add(typeof(RewardAdController), DateTime.MinValue);
            _lastValidRequests.Add(typeof(RewardAdEarnBullet), DateTime.MinValue);
        }

        bool isAllowed = false;
        if (typeof(T) == typeof(RewardAdController) && !RewardAdController.Instance.IsNullOrEmpty())
        {

            // This ad is allowed only while no RewardAdEarnBullet instance exists. Example:
            // allowed at time t, asked again at t+3 s is refused because 3 > 5 is false and the
            // stamp is kept, but asked at t+6 s is allowed.
            if (RewardAdEarnBullet.Instance.IsNullOrEmpty())
            {
                isAllowed = !RewardAdController.Instance.IsRunning &&
                    (_lastValidRequests[typeof(RewardAdController)] == DateTime.MinValue || DateTime.Now.Subtract(_lastValidRequests[typeof(RewardAdController)]).TotalSeconds > 5);

                if (isAllowed)
                {
                    _lastValidRequests[typeof(RewardAdController)] = DateTime.Now;
                }
            }
        }
        else if (typeof(T) == typeof(RewardAdEarnBullet) && !RewardAdEarnBullet.Instance.IsNullOrEmpty())
        {
            // The bullet ad is also refused while RewardAdController's ad is running.
            isAllowed = !RewardAdEarnBullet.Instance.IsRunning &&
                !RewardAdController.Instance.IsRunning &&
                    (_lastValidRequests[typeof(RewardAdEarnBullet)] == DateTime.MinValue || DateTime.Now.Subtract(_lastValidRequests[typeof(RewardAdEarnBullet)]).TotalSeconds > 5);

            if (isAllowed)
            {
                _lastValidRequests[typeof(RewardAdEarnBullet)] = DateTime.Now;

            }
        }

        return isAllowed;
    }


    public static bool IsAdRunning()
    {
        bool isRunning = false;

        // When both instances exist, only the bullet ad's state is reported.
        if (!RewardAdEarnBullet.Instance.IsNullOrEmpty())
        {
            isRunning = RewardAdEarnBullet.Instance.IsRunning;
        }
        else if (!RewardAdController.Instance.IsNullOrEmpty())
        {
            isRunning = RewardAdController.Instance.IsRunning;
        }

        return isRunning;
    }

    public static void PauseGame()
    {
        // Only lowers the time scale, so a scale already at or below the pause value is kept.
        if (Time.timeScale > pauseTimeScaleValue)
        {
            Time.timeScale = pauseTimeScaleValue;
        }
    }
    public static void ResumeGame()
    {
        // A time scale set elsewhere, such as 0, is left alone.
        if (Time.timeScale == pauseTimeScaleValue)
        {
            Time.timeScale = 1;
        }
    }

}


public class rewardUnitIds
{
    public string iOS { get; set; }
    public string Andriod { get; set; }

}




public static class AdResources
{
    public static rewardUnitIds InterstitialAd = new rewardUnitIds() { iOS = "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID", Andriod = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID" };

    public static rewardUnitIds RewardMulligan = new rewardUnitIds() { iOS = "YOUR_IOS_REWARD_MULLIGAN_AD_UNIT_ID", Andriod = "YOUR_ANDROID_REWARD_MULLIGAN_AD_UNIT_ID" };
    public static rewardUnitIds RewardEarnMeat = new rewardUnitIds() { iOS = "YOUR_IOS_REWARD_EARN_MEAT_AD_UNIT_ID", Andriod = "YOUR_ANDROID_REWARD_EARN_MEAT_AD_UNIT_ID" };

}
