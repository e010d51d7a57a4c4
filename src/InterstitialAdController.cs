using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Loads and shows interstitial ads between plays. The last instance to wake becomes Instance.
/// </summary>
public class InterstitialAdController : MonoBehaviour {
	InterstitialAd interstitialAd;
	bool loadFailed;

	public static InterstitialAdController Instance { get; set; }

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start () {
		requestAd ();
	}

	void requestAd()
	{
		UserPreferences preferences = GameSettings.preferences;
		// A showAds value of 1 turns ads off, so nothing is loaded.
		if (preferences.showAds == 1)
		{
			return;
		}
		string interstitialId = AdResources.InterstitialAd.Andriod;
		AdRequest request = new AdRequest.Builder().Build();
		interstitialAd = new InterstitialAd(interstitialId);
		loadFailed = false;
		interstitialAd.OnAdFailedToLoad += (sender, args) => loadFailed = true;
		interstitialAd.LoadAd(request);
	}

	public IEnumerator showAd()
	{
		UserPreferences preferences = GameSettings.preferences;
		if (preferences.showAds == 1)
		{
			yield return 0;
		}
		else
		{
			// An ad whose load failed (no network, no fill) is requested again.
			if(interstitialAd == null || loadFailed)
			{
				requestAd ();
			}

			// Polls every half second until the ad has loaded or its load has failed. If ads are
			// off, requestAd leaves interstitialAd null.
			while (!interstitialAd.IsLoaded() && !loadFailed)
			{
				yield return new WaitForSeconds(.5f);
			}

			// A failed load shows nothing; the next showAd requests again.
			if (loadFailed)
			{
				yield break;
			}

			interstitialAd.Show();

			// Starts loading the next interstitial at once, so the following show does not wait as
			// long.
			requestAd();
		}
	}
}
