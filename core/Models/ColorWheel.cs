using System.Drawing;

namespace LannoDor.Core.Models
{
    /// <summary>
    /// The hue/saturation wheel of the custom colour picker: hue turns with the angle, saturation
    /// grows to the rim; full value.
    /// </summary>
    public static class ColorWheel
    {
        public static bool IsInsideWheel(WheelPoint point) => point.Distance <= 1;

        public static bool IsWithinReach(WheelPoint point, double reach) => point.Distance <= reach;

        /// <summary>
        /// The colour at the point; saturation within snapRatio of the rim or the centre snaps to
        /// full or none.
        /// </summary>
        public static Color ColorAt(WheelPoint point, double snapRatio)
        {
            var saturation = Math.Min(1, point.Distance);
            if (saturation > 1 - snapRatio)
                saturation = 1;
            else if (saturation < snapRatio)
                saturation = 0;

            var hue = (Math.Atan2(point.Y, point.X) * 180 / Math.PI + 360) % 360;
            return FromHsv(hue, saturation, 1);
        }

        /// <summary>
        /// The point of the colour's hue and saturation.
        /// </summary>
        public static WheelPoint PointOf(Color color)
        {
            var hue = color.GetHue() * Math.PI / 180;
            var max = Math.Max(color.R, Math.Max(color.G, color.B));
            var saturation = max == 0 ? 0 : (max - Math.Min(color.R, Math.Min(color.G, color.B))) / (double)max;
            return new WheelPoint(Math.Cos(hue) * saturation, Math.Sin(hue) * saturation);
        }

        private static Color FromHsv(double hue, double saturation, double value)
        {
            var c = value * saturation;
            var x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
            var m = value - c;
            var (r, g, b) = (int)(hue / 60) switch
            {
                0 => (c, x, 0d),
                1 => (x, c, 0d),
                2 => (0d, c, x),
                3 => (0d, x, c),
                4 => (x, 0d, c),
                _ => (c, 0d, x)
            };
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }
}
