/*
 * A centre and radius with value equality, as Arc.Circle returns.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    public record Circle(Point Center, decimal Radius);
}
