namespace GoogleMobileAds.Common
{
    // The client interface for MobileAds.
    public interface IMobileAdsClient
    {
        // Initializes the Google Mobile Ad SDK, i.e. fetches Google Ad server parameters from the
        // Google cloud, and also, for Android only, spins up a cache to help preload assets at
        // startup. This can be called as early as at startup.
        void Initialize(string appId);

        // Sets the global volume level for the all ads loaded by Google Mobile Ads SDK.
        void SetApplicationVolume(float volume);

        // Mutes all the ads loaded by Google Mobile Ads SDK or not.
        void SetApplicationMuted(bool muted);

        // Pauses all the ads loaded by Google Mobile Ads SDK when the game goes into background or
        // not.
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
