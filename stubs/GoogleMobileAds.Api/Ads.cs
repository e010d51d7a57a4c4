// Stand-in for the mobile ads plugin's API (GoogleMobileAds.Api): no network; every load succeeds at once (unless the host makes interstitial loads fail) and a shown rewarded video runs its events in order.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        private AdSize()
        {
        }

        public static AdSize SmartBanner { get; } = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
        public double Amount { get; }

        internal Reward(double amount)
        {
            Amount = amount;
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            UnityEngine.Debug.Log("Ad loaded: banner " + adUnitId);
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        static InterstitialAd()
        {
            UnityEngine.Host.OnReset += () => FailLoads = false;
        }

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        // Host call, for tests only: while true, every load fails as with no network or no fill.
        public static bool FailLoads { get; set; }

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsLoaded()
        {
            return loaded;
        }

        // Loads at once, or fails at once and raises OnAdFailedToLoad within the call.
        public void LoadAd(AdRequest request)
        {
            loaded = !FailLoads;
            if (FailLoads)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
            }
        }

        // A loaded ad is shown once and then unloaded.
        public void Show()
        {
            if (loaded)
            {
                loaded = false;
                UnityEngine.Debug.Log("Ad shown: interstitial " + adUnitId);
            }
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd shared;
        private bool loaded;
        private string adUnitId;

        static RewardBasedVideoAd()
        {
            UnityEngine.Host.OnReset += () => shared = null;
        }

        private RewardBasedVideoAd()
        {
        }

        // A new ad object on every read.
        public static RewardBasedVideoAd Create { get { return new RewardBasedVideoAd(); } }

        // One ad object shared by every reader (until the host resets the world).
        public static RewardBasedVideoAd Instance { get { return shared ?? (shared = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded()
        {
            return loaded;
        }

        // Loads at once and raises OnAdLoaded within the call.
        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        // Unloads, then raises OnAdOpening, OnAdStarted, OnAdRewarded (amount 1) and OnAdClosed within the call.
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            UnityEngine.Debug.Log("Ad shown: rewarded video " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward(1));
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
