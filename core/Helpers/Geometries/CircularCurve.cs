namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// A CIRCULARSTRING of three points: start, a point on the arc, end.
    /// </summary>
    public class CircularCurve : WktGeometry, ILineString
    {
        public CircularCurve(IEnumerable<Point> points) => Points = points.ToList();

        public IReadOnlyList<Point> Points { get; }

        public IList<Point> GetPoints() => Points.ToList();

        public override WktGeometry Scale(decimal sx, decimal sy) => new CircularCurve(Points.Select(p => (Point)p.Scale(sx, sy)));

        public override IList<Point> GetOrderedPoints() => GetPoints();
    }
}
