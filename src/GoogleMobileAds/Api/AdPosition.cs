namespace GoogleMobileAds.Api
{
    // Provide similar behavior to Android's constant definitions in
    // AdView.java.

    /// <summary>
    /// Enum used by Banner and NativeExpress adviews.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Values are implicitly 0 to 6 in this order, so reordering changes the numbers.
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
