/*
 * Holds any number of geometries; scaling and point listing go through each member in order, with
 * all their points flattened into one list.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    public class GeometryCollection : WktGeometry
    {
        public GeometryCollection(IEnumerable<WktGeometry> geometries) => Geometries = geometries.ToList();

        public IList<WktGeometry> Geometries { get; }

        public override WktGeometry Scale(decimal sx, decimal sy) => new GeometryCollection(Geometries.Select(g => g.Scale(sx, sy)));

        public override IList<Point> GetOrderedPoints() => Geometries.SelectMany(g => g.GetOrderedPoints()).ToList();
    }
}
