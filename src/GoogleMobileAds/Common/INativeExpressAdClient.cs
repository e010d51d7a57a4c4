using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines an API mapping to the native express ad.
    internal interface INativeExpressAdClient
    {
        // Create a NativeExpressAdView with an ad unit ID and ad size, positioned at the top or
        // bottom of screen.
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

        // Create a NativeExpressAdView with an ad unit ID and ad size, positioned at the x and y
        // co-ordinates..
        void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

        // Load an ad with the AdRequest.
        void LoadAd(AdRequest request);

        // Show the NativeExpressAdView.
        void ShowNativeExpressAdView();

        // Hide the NativesExpressAdView.
        void HideNativeExpressAdView();

        // Release the resources help by the instance of NativeExpressAdView.
        void DestroyNativeExpressAdView();

        // Called when ad request has successfully loaded.
        event EventHandler<EventArgs> OnAdLoaded;

        // Called when ad request failed to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Called when the ad is about to be displayed.
        event EventHandler<EventArgs> OnAdOpening;

        // Called when the ad is about to return control to the app after being clicked on.
        event EventHandler<EventArgs> OnAdClosed;

        // Caleed when an ad click causes the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;
    }
}
