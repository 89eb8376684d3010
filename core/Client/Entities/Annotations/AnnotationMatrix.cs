namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// The 2D affine transform of a markup's element, in layer units relative to the element's
    /// top-left corner.
    /// </summary>
    public readonly record struct AnnotationMatrix(double M11, double M12, double M21, double M22, double OffsetX, double OffsetY)
    {
        public static AnnotationMatrix Identity { get; } = new(1, 0, 0, 1, 0, 0);

        /// <summary>
        /// A turn by <paramref name="degrees"/> about (cx, cy).
        /// </summary>
        public static AnnotationMatrix RotationAt(double degrees, double cx, double cy)
        {
            var angle = degrees * Math.PI / 180;
            var (cos, sin) = (Math.Cos(angle), Math.Sin(angle));
            return new AnnotationMatrix(cos, sin, -sin, cos, cx - cos * cx + sin * cy, cy - sin * cx - cos * cy);
        }
    }
}
