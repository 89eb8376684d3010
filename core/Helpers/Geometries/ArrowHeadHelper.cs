namespace LannoDor.Core.Helpers.Geometries
{
    public static class ArrowHeadHelper
    {
        /// <summary>
        /// The two wing ends of an arrow head at <paramref name="tip"/> pointing away from
        /// <paramref name="tail"/>: headLength back from the tip, headHalfAngleDeg either side.
        /// </summary>
        public static ((double X, double Y) Left, (double X, double Y) Right) WingPoints((double X, double Y) tip, (double X, double Y) tail,
            double headLength, double headHalfAngleDeg)
        {
            var back = Math.Atan2(tail.Y - tip.Y, tail.X - tip.X);
            var half = headHalfAngleDeg * Math.PI / 180;
            (double, double) Wing(double angle) => (tip.X + headLength * Math.Cos(angle), tip.Y + headLength * Math.Sin(angle));
            return (Wing(back + half), Wing(back - half));
        }
    }
}
