namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// A quadratic curve from P1 through control point CP to P2: one hoop of a cloud.
    /// </summary>
    public record QuadraticArc(Point P1, Point CP, Point P2);
}
