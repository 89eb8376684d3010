/*
 * Holds a polygon boundary as line-string segments; points come out segment after segment, with
 * shared endpoints kept twice.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// A POLYGON; only its outer ring is kept.
    /// </summary>
    public class Polygon : WktGeometry
    {
        public Polygon(IEnumerable<ILineString> exteriorRing) => ExteriorRing = exteriorRing.ToList();

        public IReadOnlyList<ILineString> ExteriorRing { get; }

        /// <summary>
        /// Each segment is cast to WktGeometry to scale and back to ILineString, which holds for
        /// Line and CircularCurve.
        /// </summary>
        public override WktGeometry Scale(decimal sx, decimal sy) =>
            new Polygon(ExteriorRing.Select(r => (ILineString)((WktGeometry)r).Scale(sx, sy)));

        public override IList<Point> GetOrderedPoints() => ExteriorRing.SelectMany(r => r.GetPoints()).ToList();
    }
}
