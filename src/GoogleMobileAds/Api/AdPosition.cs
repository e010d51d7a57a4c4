using UnityEngine;

namespace GoogleMobileAds.Api
{
    // Represents area of the screen where a banner or native express ad is placed.
    // These are similar to Gravity constants defined in Android API.
    public enum AdPosition
    {
        /// <summary>
        /// Top is 0, so an unset AdPosition means Top.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
