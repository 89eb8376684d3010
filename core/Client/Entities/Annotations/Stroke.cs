/*
 * One ordered run of markup points, which can copy itself shifted and find the point halfway along
 * its path.
 */
namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// The points of one continuous line of a markup.
    /// </summary>
    public class Stroke
    {
        public Stroke()
        {
        }

        public Stroke(IEnumerable<Point> points) => Points = points.ToArray();

        public Point[] Points { get; set; } = Array.Empty<Point>();

        /// <summary>
        /// The middle of the path along the stroke.
        /// </summary>
        public Point MiddlePoint()
        {
            // No points gives null; one point gives that point.
            if (Points.Length < 2)
            {
                return Points.FirstOrDefault();
            }

            // The loop subtracts each segment from half the path until one reaches it: for (0,0),
            // (2,0), (2,4) half is 3, the first step leaves 1, and the result is (2,1).
            var half = Points.Zip(Points.Skip(1), (a, b) => a.DistanceTo(b)).Sum() / 2;
            for (var i = 1; i < Points.Length; i++)
            {
                var step = Points[i - 1].DistanceTo(Points[i]);
                // The step > 0 test skips zero-length segments, so t never divides by zero.
                if (step >= half && step > 0)
                {
                    var t = half / step;
                    return new Point(Points[i - 1].X + (Points[i].X - Points[i - 1].X) * t, Points[i - 1].Y + (Points[i].Y - Points[i - 1].Y) * t);
                }

                half -= step;
            }

            return Points[^1];
        }

        /// <summary>
        /// Offset makes new points, so the copy shares no Point objects with this stroke.
        /// </summary>
        public Stroke Copy(double dx = 0, double dy = 0) => new(Points.Select(p => p.Offset(dx, dy)));
    }
}
