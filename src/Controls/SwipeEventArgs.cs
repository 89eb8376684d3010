using System;

namespace LannoDor.Controls
{
    /// <summary>
    /// Indicates the direction in which the user swiped.
    /// </summary>
    public class SwipeEventArgs: EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets or sets a constant that indicates the direction the user swiped.
        /// </summary>
        public SwipeDirection Direction { get; set; }

        #endregion Properties
    }
}
