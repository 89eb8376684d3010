namespace LannoDor.Core.Models
{
    /// <summary>
    /// A point on the colour wheel: centre (0, 0), rim at distance 1.
    /// </summary>
    public readonly record struct WheelPoint(double X, double Y)
    {
        public double Distance => Math.Sqrt(X * X + Y * Y);
    }
}
