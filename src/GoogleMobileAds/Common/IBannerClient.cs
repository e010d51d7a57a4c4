using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines an API for using banner view.
    internal interface IBannerClient
    {
        // Create a BannerView with the ad unit ID and ad size, positioned at the top or
        // bottom of the screen.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Create a BannerView with the ad unit ID and ad size, positioned at the x and y co-ord.
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        // Load an ad with the BannerView with the specified ad request.
        void LoadAd(AdRequest request);

        // Show the BannerView.
        void ShowBannerView();

        // Hide the BannerView.
        void HideBannerView();

        // Destroy the BannerView.
        void DestroyBannerView();

        // Called when an ad is received.
        event EventHandler<EventArgs> OnAdLoaded;

        // Called when an ad request failed.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Called when the banner ad has selected and is about to overlay.
        event EventHandler<EventArgs> OnAdOpening;

        // Called when the user is about to return to the app after clicking on a banner.
        event EventHandler<EventArgs> OnAdClosed;

        // Called when the ad click caused the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;
    }
}
