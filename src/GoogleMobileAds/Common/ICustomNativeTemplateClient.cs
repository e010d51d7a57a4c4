using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // Defines an API mapping to custom native template ad.
    internal interface ICustomNativeTemplateClient
    {
        // Returns the template Id for that extends the NativeTemplateAd base class.
        string GetTemplateId();

        // Returns an image byte array.
        byte[] GetImageByteArray(string key);

        // Returns the available asset names for that extended the NativeTemplateAd base class.
        List<string> GetAvailableAssetNames();

        // Returns the string value for the string key that was returned by ther server.
        string GetText(string key);

        // Performs a click on the native UI element mapping to the assetName.
        void PerformClick(string assetName);

        // Records an impression.
        void RecordImpression();
    }
}
