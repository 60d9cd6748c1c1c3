namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Android style gravity values for setting the gravity of pop-ups.
    /// These match the android gravity values.  This enables cross platform
    /// development between Unity and Android.
    /// </summary>
    public enum Gravity
    {
        /// <summary>Places the popup on top of the screen</summary>
        TOP = 48,

        /// <summary>Places the popup on bottom of the screen.</summary>
        BOTTOM = 80,

        /// <summary>Places the popup on the left of the screen</summary>
        LEFT = 3,

        /// <summary>Places the popup on the right of the screen</summary>
        RIGHT = 5,

        /// <summary>Places the popup along the horizontal center of the screen</summary>
        CENTER_HORIZONTAL = 1
    }
}
