namespace LannoDor.Core.Services
{
    /// <summary>
    /// What touches on the page do beyond drawing with the chosen tool.
    /// </summary>
    public enum EditionMode
    {
        /// <summary>
        /// Touches draw with the chosen tool or move and resize the selected markup.
        /// </summary>
        Normal,
        Select,
        Scroll,
        Eraser,
        FillSelect,
        SelectAndScale,
        Marker,
        TextBox,
        Freeform,
        /// <summary>
        /// Markups are being moved to another measure group.
        /// </summary>
        MeasureGroups,
        /// <summary>
        /// Markups are being moved to another layer.
        /// </summary>
        Layers
    }
}
