/*
 * Maps a line style to one of three shared dash patterns, and says which annotation types draw
 * with a chosen line style.
 */
using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.Helpers
{
    public static class LineStyleRules
    {
        /// <summary>
        /// An empty dash list makes IsSolid true.
        /// </summary>
        private static readonly DashPattern Solid = new(Array.Empty<float>(), LineCapKind.Round);
        /// <summary>
        /// Four thicknesses drawn, two left open; at stroke width 3 the style icon draws 12 and
        /// skips 6.
        /// </summary>
        private static readonly DashPattern Dashed = new(new[] { 4f, 2f }, LineCapKind.Flat);
        // Zero-length dashes drawn with round caps are dots.
        private static readonly DashPattern Dotted = new(new[] { 0f, 2f }, LineCapKind.Round);

        /// <summary>
        /// Any style other than Dashed or Dotted falls back to Solid.
        /// </summary>
        public static DashPattern GetDashPattern(LineStyle style) => style switch
        {
            LineStyle.Dashed => Dashed,
            LineStyle.Dotted => Dotted,
            _ => Solid
        };

        /// <summary>
        /// The outlined shapes; text, fills, pins and measures keep solid lines.
        /// </summary>
        public static bool TakesLineStyle(AnnotationType type) =>
            type is AnnotationType.Square or AnnotationType.Circle or AnnotationType.Cross or AnnotationType.Checkmark
                or AnnotationType.Line or AnnotationType.PolyLine or AnnotationType.Polygon or AnnotationType.Rectangle
                or AnnotationType.Ellipse or AnnotationType.Highlighter;
    }
}
