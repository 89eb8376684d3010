/*
 * Holds the points of a straight polyline read from LINESTRING; scaling returns a new Line.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// A LINESTRING.
    /// </summary>
    public class Line : WktGeometry, ILineString
    {
        public Line(IEnumerable<Point> points) => Points = points.ToList();

        public IReadOnlyList<Point> Points { get; }

        /// <summary>
        /// A fresh list on each call, so edits to it leave Points unchanged.
        /// </summary>
        public IList<Point> GetPoints() => Points.ToList();

        public override WktGeometry Scale(decimal sx, decimal sy) => new Line(Points.Select(p => (Point)p.Scale(sx, sy)));

        public override IList<Point> GetOrderedPoints() => GetPoints();
    }
}
