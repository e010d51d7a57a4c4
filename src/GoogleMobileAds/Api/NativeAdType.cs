using UnityEngine;

namespace GoogleMobileAds.Api
{
    // Represents a custom native ad type.
    public enum NativeAdType
    {
        // Native template ad.
        CustomTemplate
    }
}
