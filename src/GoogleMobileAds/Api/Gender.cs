using UnityEngine;

namespace GoogleMobileAds.Api
{
    // Represents gender.
    public enum Gender
    {
        // Unknown gender.
        Unknown,
        // Male gender.
        Male,
        // Female gender.
        Female
    }
}
