/*
 * An integer box that is always normalised from two corners given in any order; point-based
 * constructors round outward so fractional points stay inside.
 */
namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// An axis-aligned box in annotation units.
    /// </summary>
    public class Rectangle
    {
        public Rectangle()
        {
        }

        /// <summary>
        /// Corners may come swapped: (10, 5, 2, 8) gives Left 2, Top 5, Width 8, Height 3.
        /// </summary>
        public Rectangle(int left, int top, int right, int bottom)
        {
            Left = Math.Min(left, right);
            Top = Math.Min(top, bottom);
            Width = Math.Abs(right - left);
            Height = Math.Abs(bottom - top);
        }

        /// <summary>
        /// Floors the minimum and ceils the maximum, so (1.5, 2.2) and (3.1, 4) give Left 1, Top 2,
        /// Right 4, Bottom 4.
        /// </summary>
        public Rectangle(Point a, Point b)
            : this((int)Math.Floor(Math.Min(a.X, b.X)), (int)Math.Floor(Math.Min(a.Y, b.Y)),
                (int)Math.Ceiling(Math.Max(a.X, b.X)), (int)Math.Ceiling(Math.Max(a.Y, b.Y)))
        {
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public int Right => Left + Width;
        public int Bottom => Top + Height;

        public Size Size => new(Width, Height);

        /// <summary>
        /// Truncates the coordinates instead of rounding outward as the two-point constructor does.
        /// </summary>
        public static Rectangle FromPointAndSize(Point point, Size size) =>
            new((int)point.X, (int)point.Y, (int)(point.X + size.Width), (int)(point.Y + size.Height));

        /// <summary>
        /// The box around the points; null for none.
        /// </summary>
        public static Rectangle Around(IEnumerable<Point> points)
        {
            // Materialised once so the four Min and Max passes don't enumerate the source again.
            var all = points.ToArray();
            return all.Length == 0
                ? null
                : new Rectangle(new Point(all.Min(p => p.X), all.Min(p => p.Y)), new Point(all.Max(p => p.X), all.Max(p => p.Y)));
        }

        public Point TopLeft() => new(Left, Top);

        public Point BottomRight() => new(Right, Bottom);

        /// <summary>
        /// Divides as double so an odd size keeps its half: Left 0 and Width 5 give 2.5.
        /// </summary>
        public Point Center() => new(Left + Width / 2d, Top + Height / 2d);

        /// <summary>
        /// Edges count as inside, and margin widens every side, so a point 3 units out passes with
        /// margin 3.
        /// </summary>
        public bool Contains(Point point, double margin = 0) =>
            point.X >= Left - margin && point.X <= Right + margin && point.Y >= Top - margin && point.Y <= Bottom + margin;

        public Rectangle Inflate(int margin) => new(Left - margin, Top - margin, Right + margin, Bottom + margin);
    }
}
