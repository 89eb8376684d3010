namespace LannoDor.Controls
{
    /// <summary>
    /// Defines constants that specify a swipe direction.
    /// </summary>
    public enum SwipeDirection
    {
        /// <summary>
        /// Left and Right are nonzero; Default (0) means no direction and, as a control setting, no
        /// blocked side.
        /// </summary>
        Left = 2,
        Right = 1,
        Default = 0
    }
}
