/*
 * Grants a bullet for watching a rewarded video ad: the player picks a bullet, watches the ad, and
 * the reward puts one of that bullet into the saved inventory and selects it. FixedUpdate keeps
 * the lock icons in step with ad availability, runs the five-second cooldown that follows a close,
 * failed load or reward, and applies a pending award by setting the current bullet and unloading
 * the SelectBullet scene. The callbacks mirror RewardAdController's, except that the inventory is
 * changed inside the reward callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class RewardAdEarnBullet : QUARENEXBaseMonoBehaviour<RewardAdEarnBullet>
{
	RewardBasedVideoAd rewardBasedVideoAd;
	/// <summary>
	/// Bullet chosen at the last button click; 0 means no award is pending.
	/// </summary>
	int bulletId;

	public bool useTestAdUnits = false;

	/// <summary>
	/// Each icon is active exactly when an ad is loaded and no cooldown is running; null entries
	/// are skipped.
	/// </summary>
	public List<GameObject> _lockIcons = new List<GameObject>();

	public bool IsRunning
	{
		get;
		private set;
	}

	// Use this for initialization
	void Start()
	{
		requestAd();
		_lockIcons.Where(x => x != null).ToList().ForEach(x => { x.SetActive(false); });
	}

	float? hasClosedElaspedTime;
	void FixedUpdate()
	{
		bool isAvailable = this.adIsLoaded && !hasClosedElaspedTime.HasValue;
		// Only icons whose state differs from isAvailable are toggled.
		_lockIcons.Where(x => x != null && x.activeInHierarchy != isAvailable).ToList().ForEach(x => { x.SetActive(isAvailable); });

		if (hasClosedElaspedTime.HasValue)
		{
			hasClosedElaspedTime += Time.deltaTime;
			if (hasClosedElaspedTime > 5)
			{
				// With the old ad dropped, showAd requests again if the gate below refuses, and
				// this branch retries every step until it passes.
				rewardBasedVideoAd = null;
				requestAd();
			}
		}

		if (selectAwardedBullet.HasValue)
		{
			// The award is applied here on the physics step: the dialog closes, and the gauge and
			// change button come back.
			GameController.Instance.CurrentBullet = selectAwardedBullet.Value;
			selectAwardedBullet = null;

			GameSettings.isDialogOpen = false;

			UIInputController.Instance.changeMeatButton.SetActive(true);

			GuageController.Instance.gameObject.SetActive(true);
			SceneManager.UnloadSceneAsync("SelectBullet");
		}
	}

	protected override void OnGotFocus()
    {
        AdController.ResumeGame();
    }

    void requestAd()
	{
		if (!AdController.CanRequest<RewardAdEarnBullet>())
		{
			return;
		}

		rewardBasedVideoAd = RewardBasedVideoAd.Create;

		rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;
		rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
		rewardBasedVideoAd.OnAdOpening += HandleOnAdOpening;
		rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
		rewardBasedVideoAd.OnAdStarted += HandleOnAdStarted;

		hasClosedElaspedTime = null;
		IsRunning = false;

		string rewredAdId = AdResources.RewardEarnMeat.Andriod;
		rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), rewredAdId);
	}

	public void OnRewardAdButtonClick(int currentBulletId)
	{
		bulletId = currentBulletId;
		if (UnityEngine.Application.isEditor)
		{
			SceneManager.LoadSceneAsync("FakeAdScene", LoadSceneMode.Additive);
		}
		else
		{
			StartCoroutine(showAd());
		}
	}

	/// <summary>
	/// Bullet id awarded but not yet applied by FixedUpdate.
	/// </summary>
	int? selectAwardedBullet = null;
	void AwardBullet()
	{
		// Ids below 1 mean no click set a bullet or it was already awarded, so a repeated reward
		// grants nothing.
		if(bulletId < 1)
		{
			return;
		}

		BulletInventory bulletInventory = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(x => x.Id == bulletId);
		if (bulletInventory == null)
		{
			GameSettings.preferences.bulletInventory.Items.Add(new BulletInventory()
            {
				Id = bulletId,
				Count = 1
			});
		}
        else
        {
			// The count is set to 1 rather than increased: a stored count of 3 becomes 1.
			bulletInventory.Count = 1;
		}

		GameSettings.preferences.Save();

		SelectBulletScene.Instance.RefreshButtons();

		selectAwardedBullet = bulletId;
		
		// Cleared so that each click grants at most one bullet.
		bulletId = 0;

	}

	public bool adIsLoaded
	{
		get
		{
			return rewardBasedVideoAd != null && rewardBasedVideoAd.IsLoaded();
		}
	}

	public IEnumerator showAd()
	{
		if (rewardBasedVideoAd == null)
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

	public void HandleOnAdLoaded(object sender, System.EventArgs args)
	{
		print("HandleOnAdLoaded");
	}

	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleOnAdFailedToLoad");

		IsRunning = false;
		hasClosedElaspedTime = 0;

		AdController.ResumeGame();
	}

	public void HandleOnAdOpening(object sender, System.EventArgs args)
	{
		print("HandleOnAdOpening");
		IsRunning = true;
	}

	public void HandleOnAdStarted(object sender, System.EventArgs args)
	{
		print("HandleOnAdStarted");
		IsRunning = true;
		AdController.PauseGame();
	}

	public void HandleOnAdClosed(object sender, System.EventArgs args)
	{
		print("HandleOnAdClosed");

		IsRunning = false;
		hasClosedElaspedTime = 0;

		AdController.ResumeGame();
	}

	public void HandleOnAdRewarded(object sender, Reward args)
	{
		// Unlike RewardAdController, the inventory is updated and saved inside the callback
		// itself.
		AwardBullet ();

		IsRunning = false;
		hasClosedElaspedTime = 0;

		AdController.ResumeGame();
	}

	public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
	{
		print("HandleOnAdLeavingApplication");
	}
}
