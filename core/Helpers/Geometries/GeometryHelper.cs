namespace LannoDor.Core.Helpers.Geometries
{
    public static class GeometryHelper
    {
        /// <summary>
        /// The top-left corner, in page units, of a dimension's length text of the given layer size
        /// (half a page unit each), centred above the dimension line through
        /// <paramref name="offset"/> and turned along the hooks' direction, never upside down.
        /// </summary>
        public static Point CalculateDimensionLineTextPosition(Point hook1, Point hook2, Point offset, double textWidth, double textHeight)
        {
            var angle = Math.Atan2((double)(hook2.Y - hook1.Y), (double)(hook2.X - hook1.X));
            if (angle is >= Math.PI / 2 or <= -Math.PI / 2)
                angle += Math.PI;

            // Back from the line's middle by half the width along the line and the height across it.
            var (w, h) = (textWidth * 2, textHeight * 2);
            var (cos, sin) = (Math.Cos(angle), Math.Sin(angle));
            var x = (double)offset.X - cos * w / 2 + sin * h;
            var y = (double)offset.Y - sin * w / 2 - cos * h;
            return new Point((decimal)x, (decimal)y);
        }
    }
}
