using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines an API for using an interstitial ad.
    internal interface IInterstitialClient
    {
        // Call to create an interstitial ad.
        void CreateInterstitialAd(string adUnitId);

        // Call to make an ad request.
        void LoadAd(AdRequest request);

        // Call to check whether the interstitial ad is loaded.
        bool IsLoaded();

        // Call to show the interstitial ad.
        void ShowInterstitial();

        // Call to destroy the interstitial ad.
        void DestroyInterstitial();

        // Called when an ad request has successfully loaded.
        event EventHandler<EventArgs> OnAdLoaded;

        // Called when an ad request failed to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Called when the ad is about to be displayed.
        event EventHandler<EventArgs> OnAdOpening;

        // Called when the ad is about to return control to the app after being clicked on.
        event EventHandler<EventArgs> OnAdClosed;

        // Called when an ad click caused the user to leav the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;
    }
}
