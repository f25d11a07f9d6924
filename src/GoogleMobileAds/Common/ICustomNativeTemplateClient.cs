using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // Client interface for CustomNativeTemplateAd.
    public interface ICustomNativeTemplateClient
    {
        // Returns the ad format type for this ad.
        string GetTemplateId();

        // Returns an asset with the specified key if it's an image.
        byte[] GetImageByteArray(string key);

        // Returns all the available asset keys in the Custom Native ad.
        List<string> GetAvailableAssetNames();

        // Returns an asset with the specified key if it's a string.
        string GetText(string key);

        // Performs a click on the asset with a given key.
        void PerformClick(string assetName);

        // Records an impression for this Custom Native Ad.
        void RecordImpression();
    }
}
