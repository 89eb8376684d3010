/*
 * An immutable labelled segment between two annotation points; its length and midpoint are
 * computed from the endpoints on each call.
 */
namespace LannoDor.Client.Entities.Annotations
{
    public class Line
    {
        public Line(Point start, Point end, string label = "")
        {
            Start = start;
            End = end;
            Label = label;
        }

        public Point Start { get; }
        public Point End { get; }
        public string Label { get; }

        public double Length => Start.DistanceTo(End);

        public Point Middle() => new((Start.X + End.X) / 2, (Start.Y + End.Y) / 2);
    }
}
