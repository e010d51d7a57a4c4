using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Internal, so only this assembly implements it; load results arrive through the two events
    /// because LoadAd returns nothing.
    /// </summary>
    internal interface IAdLoaderClient
    {
        // Load an ad with the specified request.
        void LoadAd(AdRequest request);

        // Called when an ad request failed.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Called when a custom native template ad has loaded.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
    }
}
