namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// A point of a markup, in annotation units (twice the viewer's layer units).
    /// </summary>
    public class Point
    {
        public Point()
        {
        }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public double DistanceTo(Point other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

        public Point Offset(double dx, double dy) => new(X + dx, Y + dy);

        /// <summary>
        /// The point <paramref name="radius"/> away from <paramref name="from"/> across the line to
        /// <paramref name="to"/> (positive to the right of the direction), moved
        /// <paramref name="amendment"/> along the line: the ends of a measure's end tick and
        /// arrow wings.
        /// </summary>
        public static Point PlacePointOnLineAtRadius(Point from, Point to, float radius, float amendment = 0)
        {
            var length = from.DistanceTo(to);
            if (length == 0)
            {
                return new Point(from.X, from.Y);
            }

            var (ux, uy) = ((to.X - from.X) / length, (to.Y - from.Y) / length);
            return new Point(from.X + ux * amendment - uy * radius, from.Y + uy * amendment + ux * radius);
        }

        public override string ToString() => $"({X}, {Y})";
    }
}
