namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// A geometry read from well-known text.
    /// </summary>
    public abstract class WktGeometry
    {
        /// <summary>
        /// A copy with X multiplied by sx and Y by sy (page-relative to page units).
        /// </summary>
        public abstract WktGeometry Scale(decimal sx, decimal sy);

        /// <summary>
        /// The points in the order they were written.
        /// </summary>
        public abstract IList<Point> GetOrderedPoints();
    }
}
