using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    // The client interface for AdLoader.
    public interface IAdLoaderClient
    {
        // Registers for ad load failed callbacks.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Registers for native ad loaded callbacks.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // AdLoader load ad function.
        void LoadAd(AdRequest request);
    }
}
