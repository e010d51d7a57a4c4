/*
 * Offers a mulligan through a rewarded video ad: when a player may undo a stroke, a button
 * appears, and a reward winds the stroke count and cannon position back to the stored mulligan.
 * FixedUpdate does the rest on the physics step: it applies a reward flagged by the ad callbacks,
 * shows or hides the button, times out the reward text and reloads ads. The callbacks only set
 * flags, timers and IsRunning and pause or resume the game. A close, a failed load or a reward
 * starts a five-second cooldown that hides the button, after which requestAd is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System;
using UnityEngine.SceneManagement;

public class RewardAdController : QUARENEXBaseMonoBehaviour<RewardAdController> {
	public bool useTestAdUnits;
	public GameObject rewardAdButton;
	public Text rewaredText;
	public Text errorText;
	RewardBasedVideoAd rewardBasedVideoAd;

	/// <summary>
	/// Seconds the reward text has been shown; null while it is hidden.
	/// </summary>
	float? showTextElaspedTime;
	/// <summary>
	/// Seconds since FixedUpdate last requested an ad; null allows a new request, so these requests
	/// come at most about every ten seconds.
	/// </summary>
	float? notLoadedElaspedTime;
	/// <summary>
	/// Seconds since the last close, failed load or reward; while set, the button stays hidden, and
	/// past five seconds requestAd is called each step until its gate lets it through.
	/// </summary>
	float? hasClosedElaspedTime;

	/// <summary>
	/// Set by the reward callback, which the ad SDK may raise off the main thread; FixedUpdate
	/// applies the mulligan.
	/// </summary>
	volatile bool mulliganRewarded;

	// Use this for initialization
	void Start () {
		// Start only attaches handlers and hides the UI; the first load comes from FixedUpdate,
		// because no ad is loaded yet.
		rewardBasedVideoAd = RewardBasedVideoAd.Create;

		rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;
		rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
		rewardBasedVideoAd.OnAdOpening += HandleOnAdOpening;
		rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
		rewardBasedVideoAd.OnAdStarted += HandleOnAdStarted;

		rewardAdButton.SetActive(false);
		rewaredText.gameObject.SetActive(false);
	}

	void FixedUpdate () {
		if (mulliganRewarded)
		{
			mulliganRewarded = false;
			AwardMulligan();
		}

		bool currentAvailable = false;

		if (GameController.Instance.GetCurrentCannonPlayer() != null)
		{
			CannonFireController cannonFireController = GameController.Instance.GetCurrentCannonPlayer().GetComponent<CannonFireController>();
			if (cannonFireController != null)
			{
				// The button is offered only with Stroke above 1, the hole unfinished, no bullet
				// in flight or shot firing, no pending shot power, and a recorded mulligan not yet
				// used.
				currentAvailable =
					cannonFireController.getCannonPlayerState().Stroke > 1
					&& !cannonFireController.getCannonPlayerState().isHoleComplete
					&& GameController.Instance.GetCurrentShotBullet() == null
					&& !cannonFireController.getCannonPlayerState().isFiring()
					&& !GameSettings.ShotPower.HasValue

					&& cannonFireController.Mulligan != null
					&& !cannonFireController.MulliganComplete
					;
			}
		}

		// SetActive is called only when the state changes; a loaded ad, an available mulligan and
		// no cooldown are all needed to show the button.
		if(!rewardAdButton.activeInHierarchy && rewardBasedVideoAd != null && rewardBasedVideoAd.IsLoaded() && currentAvailable && !hasClosedElaspedTime.HasValue)
		{
			rewardAdButton.SetActive(true);
		}
		else if(rewardAdButton.activeInHierarchy)
		{
			if(rewardBasedVideoAd == null || !rewardBasedVideoAd.IsLoaded() || !currentAvailable || hasClosedElaspedTime.HasValue)
			{
				rewardAdButton.SetActive(false);
			}
		}

		// Any touch dismisses the reward text at once; otherwise it hides itself after ten
		// seconds.
		if (Input.touchCount > 0 && rewaredText.gameObject.activeInHierarchy)
		{
			rewaredText.gameObject.SetActive(false);
			showTextElaspedTime = null;
		}
        else if (rewaredText.gameObject.activeInHierarchy)
        {
			if (!showTextElaspedTime.HasValue)
			{
				showTextElaspedTime = 0f;
			}

			showTextElaspedTime += Time.deltaTime;

			if(showTextElaspedTime > 10)
            {
				rewaredText.gameObject.SetActive(false);
				showTextElaspedTime = null;
			}
        }
		else if (!rewaredText.gameObject.activeInHierarchy)
		{
			showTextElaspedTime = null;
		}

		// Skipped while an ad is running, so requestAd does not swap the ad object out while one
		// is on screen.
		if (!adIsLoaded && !notLoadedElaspedTime.HasValue && !IsRunning)
		{
			notLoadedElaspedTime = 0f;
			requestAd();
		}
		if (notLoadedElaspedTime.HasValue)
		{
			notLoadedElaspedTime += Time.deltaTime;
			if (notLoadedElaspedTime > 10)
			{
				notLoadedElaspedTime = null;
			}
		}

		if (hasClosedElaspedTime.HasValue)
		{
			hasClosedElaspedTime += Time.deltaTime;
			if (hasClosedElaspedTime > 5)
			{
				requestAd();
			}
		}
	}

	protected override void OnGotFocus()
	{
		AdController.ResumeGame();
	}

	public void requestAd(bool recreate = false)
	{
		// recreate skips the AdController.CanRequest gate; when the gate refuses, nothing is reset
		// and any cooldown keeps running.
		if(!recreate && !AdController.CanRequest<RewardAdController>())
		{
			return;
		}
		IsRunning = false;
		hasClosedElaspedTime = null;

		// Every request fetches the ad object again and attaches all seven handlers before
		// loading.
		rewardBasedVideoAd = RewardBasedVideoAd.Create;

		rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;
		rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
		rewardBasedVideoAd.OnAdOpening += HandleOnAdOpening;
		rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
		rewardBasedVideoAd.OnAdStarted += HandleOnAdStarted;

		string rewredAdId = AdResources.RewardMulligan.Andriod;
		rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), rewredAdId);
	}

	public void OnRewardAdButtonClick ()
	{
		// In the editor, the additive FakeAdScene drives these same handlers in place of the ad
		// SDK.
		if (UnityEngine.Application.isEditor)
		{
			SceneManager.LoadSceneAsync("FakeAdScene", LoadSceneMode.Additive);
		}
		else
		{
			StartCoroutine(showAd());
		}
	}

	void AwardMulligan()
	{
		CannonFireController cannonFireController = GameController.Instance.GetCurrentCannonPlayer().GetComponent<CannonFireController>();
		if (cannonFireController != null && cannonFireController.Mulligan != null)
		{
			// Example: Stroke 4 with a mulligan of 1 stroke goes back to 3.
			cannonFireController.getCannonPlayerState().Stroke -= cannonFireController.Mulligan.Strokes;

			cannonFireController.transform.parent = cannonFireController.Mulligan.Parent;
			// A stored parent means Position is local to it; with no parent, Position is applied
			// in world space.
			if (cannonFireController.Mulligan.Parent != null)
			{
				cannonFireController.transform.localPosition = cannonFireController.Mulligan.Position;
			}
			else
			{
				cannonFireController.transform.position = cannonFireController.Mulligan.Position;
			}

			// Marking it complete makes currentAvailable false, so the next FixedUpdate hides the
			// button.
			cannonFireController.MulliganComplete = true;

			GameController.Instance.textController.SetStroke(cannonFireController.getCannonPlayerState().Stroke);

			rewaredText.gameObject.SetActive(true);
		}
	}

	public bool adIsLoaded
	{
		get
		{
			return rewardBasedVideoAd != null && rewardBasedVideoAd.IsLoaded();
		}
	}

	public bool IsRunning
	{
		get;
        private set;
	}

	public IEnumerator showAd()
	{
		if(rewardBasedVideoAd == null)
		{
			requestAd();
		}	

		// Polls every half second with no time limit; IsRunning is set only once the ad is about
		// to show.
		while (!rewardBasedVideoAd.IsLoaded())
		{
			yield return new WaitForSeconds(.5f);
		}

		IsRunning = true;

		rewardBasedVideoAd.Show();
	}

	public void HandleOnAdLoaded(object sender, EventArgs args)
	{

	}

	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleOnAdFailedToLoad");

		IsRunning = false;
		// Failed loads, closes and rewards all start the five-second cooldown that ends in
		// requestAd.
		hasClosedElaspedTime = 0;

		AdController.ResumeGame();
	}

	public void HandleOnAdOpening(object sender, EventArgs args)
	{
		print("HandleOnAdOpening");
		IsRunning = true;
	}

	public void HandleOnAdStarted(object sender, EventArgs args)
	{
		print("HandleOnAdStarted");

		IsRunning = true;

		// Only the started callback pauses the game; closes, failures, rewards and regaining focus
		// resume it.
		AdController.PauseGame();
	}

	public void HandleOnAdClosed(object sender, EventArgs args)
	{
		print("HandleOnAdClosed");

		IsRunning = false;
		hasClosedElaspedTime = 0;

		AdController.ResumeGame();
	}

	public void HandleOnAdRewarded(object sender, Reward args)
    {
        mulliganRewarded = true;
		// A reward also counts as the end of the ad, so it starts the cooldown and resumes play.
		IsRunning = false;
		hasClosedElaspedTime = 0;

		AdController.ResumeGame();
	}

	public void HandleOnAdLeavingApplication(object sender, EventArgs args)
	{
		print("HandleOnAdLeavingApplication");
	}
}
