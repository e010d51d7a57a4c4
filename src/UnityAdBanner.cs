using UnityEngine;

using System;
using GoogleMobileAds.Api;

/// <summary>
/// Sample handlers that only log each ad event.
/// </summary>
public class UnityAdBanner : MonoBehaviour {
	RewardBasedVideoAd rewardBasedVideoAd;

	// Use this for initialization
	void Start () {
        // Uses the shared rewarded ad instance instead of creating a new one.
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        // Called when the ad is closed.
        rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;
		// Called when an ad request failed to load.
		rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		// Called when an ad is clicked.
		rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		// Called when an ad request has successfully loaded.
		rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
		// Called when an ad is shown.
		rewardBasedVideoAd.OnAdOpening += HandleOnAdOpening;
		// Called when the user should be rewarded for watching a video.
		rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
		// Called when the ad starts to play.
		rewardBasedVideoAd.OnAdStarted += HandleOnAdStarted;
	}

    // The shared ad instance outlives this component, so its handlers are removed here.
    void OnDestroy()
    {
        if (rewardBasedVideoAd == null) return;
        rewardBasedVideoAd.OnAdClosed -= HandleOnAdClosed;
        rewardBasedVideoAd.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
        rewardBasedVideoAd.OnAdLeavingApplication -= HandleOnAdLeavingApplication;
        rewardBasedVideoAd.OnAdLoaded -= HandleOnAdLoaded;
        rewardBasedVideoAd.OnAdOpening -= HandleOnAdOpening;
        rewardBasedVideoAd.OnAdRewarded -= HandleOnAdRewarded;
        rewardBasedVideoAd.OnAdStarted -= HandleOnAdStarted;
    }

    private void showBannerAd()
    {
        // This string is not a real ad unit id.
        string bannerId = "YOUR_BANNER_AD_UNIT_ID";
        AdRequest request = new AdRequest.Builder().Build();
        BannerView bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Top);
        bannerView.LoadAd(request);
    }


    // Update is called once per frame
    void Update () {
    }
	public void requestVideo()
	{
		string rewredAdId = "YOUR_REWARDED_AD_UNIT_ID";
		rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), rewredAdId);
	}
	public void showVideo()
	{
        if (rewardBasedVideoAd.IsLoaded())
        {
			rewardBasedVideoAd.Show();
		}
        else
        {
			print("No video loaded");
		}
	}
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("HandleOnAdLoaded");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleOnAdFailedToLoad");
    }

    public void HandleOnAdOpening(object sender, EventArgs args)
    {
        print("HandleOnAdOpening");
    }

    public void HandleOnAdStarted(object sender, EventArgs args)
    {
        print("HandleOnAdStarted");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("HandleOnAdClosed");
    }

    public void HandleOnAdRewarded(object sender, Reward args)
    {
        print(string.Format("HandleOnAdRewarded: {0}", args.Amount));
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        print("HandleOnAdLeavingApplication");
    }
}
