namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// A COMPOUNDCURVE: straight (Line) and circular (CircularCurve) segments end to end.
    /// </summary>
    public class Polyline : WktGeometry
    {
        public Polyline(IEnumerable<object> segments) => Segments = segments.ToList();

        public IList<object> Segments { get; }

        public override WktGeometry Scale(decimal sx, decimal sy) =>
            new Polyline(Segments.Select(s => (object)((WktGeometry)s).Scale(sx, sy)));

        public override IList<Point> GetOrderedPoints() => Segments.OfType<WktGeometry>().SelectMany(s => s.GetOrderedPoints()).ToList();
    }
}
