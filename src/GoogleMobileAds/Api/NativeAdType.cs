namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Enum used by NativeAdLoader to specify the desired options when making an ad request.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// The only value, 0.
        /// </summary>
        CustomTemplate
    }
}
