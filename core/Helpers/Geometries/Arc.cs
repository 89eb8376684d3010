/*
 * Holds three points of a circular arc and derives the circle through them, the turning direction
 * and the swept angle; Angle builds on Circle and IsCounterClockwise, and IsMajor on Angle, all
 * recomputed from the points on every call.
 */
namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// The circular arc from Start through Mid to End.
    /// </summary>
    public class Arc
    {
        public Arc(Point start, Point mid, Point end)
        {
            Start = start;
            Mid = mid;
            End = end;
        }

        public Point Start { get; }
        public Point Mid { get; }
        public Point End { get; }

        public Circle Circle()
        {
            double ax = (double)Start.X, ay = (double)Start.Y, bx = (double)Mid.X, by = (double)Mid.Y, cx = (double)End.X, cy = (double)End.Y;
            // d is zero when the three points lie on one line; for (0,0), (1,1), (2,0) it is -4.
            var d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            // Collinear points have no circumcircle, so a zero-radius circle at the midpoint of
            // Start and End is returned.
            if (Math.Abs(d) < 1e-12)
            {
                return new Circle(new Point((Start.X + End.X) / 2, (Start.Y + End.Y) / 2), 0);
            }

            // Circumcentre of the three points; the example above gives (1, 0), and radius 1 as
            // the distance to Start.
            var ux = ((ax * ax + ay * ay) * (by - cy) + (bx * bx + by * by) * (cy - ay) + (cx * cx + cy * cy) * (ay - by)) / d;
            var uy = ((ax * ax + ay * ay) * (cx - bx) + (bx * bx + by * by) * (ax - cx) + (cx * cx + cy * cy) * (bx - ax)) / d;
            return new Circle(new Point((decimal)ux, (decimal)uy), (decimal)Math.Sqrt((ax - ux) * (ax - ux) + (ay - uy) * (ay - uy)));
        }

        /// <summary>
        /// True when the arc turns counterclockwise in page coordinates (y down).
        /// </summary>
        public bool IsCounterClockwise() =>
            ((double)Mid.X - (double)Start.X) * ((double)End.Y - (double)Start.Y) - ((double)Mid.Y - (double)Start.Y) * ((double)End.X - (double)Start.X) > 0;

        /// <summary>
        /// The swept angle in radians, between 0 and 2π.
        /// </summary>
        public decimal Angle()
        {
            var circle = Circle();
            double At(Point p) => Math.Atan2((double)(p.Y - circle.Center.Y), (double)(p.X - circle.Center.X));
            var sweep = At(End) - At(Start);
            var clockwise = !IsCounterClockwise();
            // Brought into [0, 2π): directions 0 and π/2 give π/2 when IsCounterClockwise is
            // false, 3π/2 when true.
            sweep = clockwise ? (sweep % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI) : (-sweep % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            return (decimal)sweep;
        }

        public bool IsMajor() => Angle() > (decimal)Math.PI;
    }
}
