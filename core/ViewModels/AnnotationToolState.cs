namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The state of a markup tool and of its toolbar button.
    /// </summary>
    public enum AnnotationToolState
    {
        /// <summary>
        /// No tool is chosen (simple viewers).
        /// </summary>
        None,
        /// <summary>
        /// No tool is chosen: taps select markups.
        /// </summary>
        NotSelected,
        /// <summary>
        /// A tool is chosen: touches draw.
        /// </summary>
        Selected,
        /// <summary>
        /// The text tool is chosen (simple viewers).
        /// </summary>
        Text,
        Unselected,
        Normal,
        Locked,
        Unsupported,
        Disabled
    }
}
