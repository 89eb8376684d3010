using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// The sample line drawn for a line style in the style picker.
    /// </summary>
    public record LineStyleIcon(LineCapKind Cap, float StrokeWidth, IReadOnlyList<float> Dashes, float Length, float PathLength)
    {
        public bool IsSolid => Dashes.Count == 0;

        /// <summary>
        /// Dashes in absolute lengths; with round caps the path is shortened by one stroke width so
        /// the caps stay within <paramref name="length"/>.
        /// </summary>
        public static LineStyleIcon ForStroke(LineStyle style, float length, float strokeWidth)
        {
            var pattern = LineStyleRules.GetDashPattern(style);
            var pathLength = pattern.Cap == LineCapKind.Round ? Math.Max(0, length - strokeWidth) : length;
            return new LineStyleIcon(pattern.Cap, strokeWidth, pattern.Dashes.Select(d => d * strokeWidth).ToArray(), length, pathLength);
        }
    }
}
