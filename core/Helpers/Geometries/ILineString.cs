/*
 * Implemented by Line and CircularCurve; Polygon's ring is a list of them.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    public interface ILineString
    {
        IList<Point> GetPoints();
    }
}
