namespace LannoDor.Core.Helpers
{
    public static class WorkflowPinGeometry
    {
        /// <summary>
        /// Width over height of the pin drawing, whose tip is at the middle of its bottom edge.
        /// </summary>
        public const double AspectRatio = 22d / 28d;

        /// <summary>
        /// The pin's box around its tip at (x, y), for a pin <paramref name="pinWidth"/> design units
        /// wide drawn <paramref name="unitScale"/> annotation units per design unit.
        /// </summary>
        public static (double Left, double Top, double Width, double Height) Bounds(double x, double y, double pinWidth, double unitScale)
        {
            var width = pinWidth * unitScale;
            var height = width / AspectRatio;
            return (x - width / 2, y - height, width, height);
        }
    }
}
