namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// A rectangle of a page image in pixels, and the pin's position inside it. Width or Height 0:
    /// the pin can't be placed on the image.
    /// </summary>
    public readonly record struct WorkflowPinCrop(double X, double Y, double Width, double Height, double PinRelativeX, double PinRelativeY);
}
