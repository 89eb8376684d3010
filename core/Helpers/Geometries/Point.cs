/*
 * A decimal x, y pair that is itself a WktGeometry, so a POINT parses to one directly and scales
 * to a new Point.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    public class Point : WktGeometry
    {
        public Point(decimal x, decimal y)
        {
            X = x;
            Y = y;
        }

        public decimal X { get; }
        public decimal Y { get; }

        public override WktGeometry Scale(decimal sx, decimal sy) => new Point(X * sx, Y * sy);

        public override IList<Point> GetOrderedPoints() => new[] { this };
    }
}
