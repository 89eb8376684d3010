/*
 * Gives a renderer all it needs to draw a note marker: metrics per type, a size in pixels, a fill
 * colour, and the outline polygons of body and sign in view-box units. ScalePoint maps those
 * polygons into a target rectangle. Types other than the three note markers get null metrics and
 * an empty glyph.
 */
using LannoDor.Client.Entities.SmartPath;

namespace LannoDor.Core.Models.SmartPath
{
    /// <summary>
    /// The note markers of an estimate: a coloured body with a white sign, drawn in a view box.
    /// </summary>
    public static class SmartPathNoteMarker
    {
        /// <summary>
        /// Fills a glyph part with either the marker's resolved colour or white.
        /// </summary>
        public enum GlyphFill
        {
            Marker,
            White
        }

        /// <summary>
        /// A marker's view box, outline width, size on paper in points and colour when none is set.
        /// </summary>
        public record Metrics(double ViewBoxWidth, double ViewBoxHeight, double StrokeWidth, double SizeInPoints, string DefaultColor);

        public record Part(GlyphFill Fill, IReadOnlyList<(double X, double Y)> Points);

        /// <summary>
        /// All three share a 24×24 view box, a 1-unit outline and an 18 pt size, and differ only in
        /// their default colour.
        /// </summary>
        private static readonly Metrics Info = new(24, 24, 1, 18, "#1E88E5");
        private static readonly Metrics Warning = new(24, 24, 1, 18, "#FB8C00");
        private static readonly Metrics Question = new(24, 24, 1, 18, "#8E24AA");

        /// <summary>
        /// Returns null for other types, and Size, ResolveColor and ScalePoint dereference the
        /// metrics they are given.
        /// </summary>
        public static Metrics MetricsFor(SmartPathAnnotationType type) => type switch
        {
            SmartPathAnnotationType.NoteMarker_Info => Info,
            SmartPathAnnotationType.NoteMarker_Warning => Warning,
            SmartPathAnnotationType.NoteMarker_Question => Question,
            _ => null
        };

        /// <summary>
        /// The marker's size in page pixels: its size on paper at the page's resolution; nothing
        /// for a page without a width.
        /// </summary>
        public static (double Width, double Height) Size(Metrics metrics, double documentWidth, double documentXRes)
        {
            if (documentWidth <= 0 || documentXRes <= 0)
                return (0, 0);
            // A point is 1/72 inch, so at a resolution of 144 an 18 pt marker is 18·144/72 = 36
            // pixels wide; the height keeps the view box's aspect, also 36 here.
            var width = metrics.SizeInPoints * documentXRes / 72;
            return (width, width * metrics.ViewBoxHeight / metrics.ViewBoxWidth);
        }

        /// <summary>
        /// A null, empty or "trans" value, or any value not starting with '#', falls back to the
        /// type's default colour.
        /// </summary>
        public static string ResolveColor(Metrics metrics, string fillColor) =>
            string.IsNullOrEmpty(fillColor) || fillColor == "trans" || !fillColor.StartsWith('#') ? metrics.DefaultColor : fillColor;

        /// <summary>
        /// The body comes first and the white parts after it, so drawing the parts in order puts
        /// the sign on top.
        /// </summary>
        public static IEnumerable<Part> Glyph(SmartPathAnnotationType type)
        {
            switch (type)
            {
                case SmartPathAnnotationType.NoteMarker_Info:
                    yield return new Part(GlyphFill.Marker, new[] { (7.0, 1.0), (17.0, 1.0), (23.0, 7.0), (23.0, 17.0), (17.0, 23.0), (7.0, 23.0), (1.0, 17.0), (1.0, 7.0) });
                    yield return new Part(GlyphFill.White, new[] { (11.0, 10.0), (13.0, 10.0), (13.0, 19.0), (11.0, 19.0) });
                    yield return new Part(GlyphFill.White, new[] { (11.0, 5.0), (13.0, 5.0), (13.0, 7.5), (11.0, 7.5) });
                    break;
                case SmartPathAnnotationType.NoteMarker_Warning:
                    yield return new Part(GlyphFill.Marker, new[] { (12.0, 1.0), (23.0, 22.0), (1.0, 22.0) });
                    yield return new Part(GlyphFill.White, new[] { (11.0, 8.0), (13.0, 8.0), (13.0, 15.0), (11.0, 15.0) });
                    yield return new Part(GlyphFill.White, new[] { (11.0, 17.0), (13.0, 17.0), (13.0, 19.5), (11.0, 19.5) });
                    break;
                case SmartPathAnnotationType.NoteMarker_Question:
                    yield return new Part(GlyphFill.Marker, new[] { (1.0, 1.0), (23.0, 1.0), (23.0, 23.0), (1.0, 23.0) });
                    yield return new Part(GlyphFill.White, new[] { (8.0, 5.0), (16.0, 5.0), (16.0, 12.0), (13.0, 12.0), (13.0, 15.0), (11.0, 15.0), (11.0, 10.0), (14.0, 10.0), (14.0, 7.0), (8.0, 7.0) });
                    yield return new Part(GlyphFill.White, new[] { (11.0, 17.0), (13.0, 17.0), (13.0, 19.5), (11.0, 19.5) });
                    break;
            }
        }

        /// <summary>
        /// Maps a view-box point into the rectangle at (left, top): with a 36-wide box, x = 12
        /// lands at left + 18.
        /// </summary>
        public static (double X, double Y) ScalePoint(Metrics metrics, (double X, double Y) point, double left, double top, double width, double height) =>
            (left + point.X / metrics.ViewBoxWidth * width, top + point.Y / metrics.ViewBoxHeight * height);
    }
}
