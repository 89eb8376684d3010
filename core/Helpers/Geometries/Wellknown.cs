/*
 * Recursive-descent reader of well-known text: ReadGeometry reads a type word and dispatches,
 * ReadList reads a bracketed, comma-separated list with a caller-given item reader, and ReadPoints
 * uses it for coordinate pairs. One index, passed by ref, is advanced by every reader so nested
 * calls go on where the last stopped. Type words match case-insensitively; unknown types and
 * missing brackets raise FormatException.
 */
using System.Globalization;

namespace LannoDor.Core.Helpers.Geometries
{
    /// <summary>
    /// Reads well-known text: POINT, LINESTRING, CIRCULARSTRING, COMPOUNDCURVE, POLYGON and
    /// GEOMETRYCOLLECTION.
    /// </summary>
    public static class Wellknown
    {
        public static WktGeometry Parse(string wkt)
        {
            var position = 0;
            var geometry = ReadGeometry(wkt ?? throw new ArgumentNullException(nameof(wkt)), ref position);
            return geometry;
        }

        private static WktGeometry ReadGeometry(string text, ref int position)
        {
            var name = ReadWord(text, ref position).ToUpperInvariant();
            // EMPTY is accepted only after POINT, LINESTRING and CIRCULARSTRING and gives an empty
            // GeometryCollection; the second ReadWord consumes it.
            if (name is "LINESTRING" or "CIRCULARSTRING" or "POINT" && PeekWord(text, position) == "EMPTY")
            {
                ReadWord(text, ref position);
                return new GeometryCollection(Array.Empty<WktGeometry>());
            }

            switch (name)
            {
                case "POINT":
                    // POINT (3 4) is read as a one-item point list and that item returned.
                    return ReadPoints(text, ref position)[0];
                case "LINESTRING":
                    return new Line(ReadPoints(text, ref position));
                case "CIRCULARSTRING":
                    return new CircularCurve(ReadPoints(text, ref position));
                case "COMPOUNDCURVE":
                    // Inside COMPOUNDCURVE a bare '(' starts a straight segment; anything else,
                    // such as CIRCULARSTRING (...), is read as a nested geometry.
                    return new Polyline(ReadList(text, ref position, (ref int p) => PeekChar(text, p) == '('
                        ? new Line(ReadPoints(text, ref p))
                        : (object)ReadGeometry(text, ref p)));
                case "POLYGON":
                    return new Polygon(ReadList(text, ref position, (ref int p) => (ILineString)new Line(ReadPoints(text, ref p))));
                case "GEOMETRYCOLLECTION":
                    return new GeometryCollection(ReadList(text, ref position, (ref int p) => ReadGeometry(text, ref p)));
                default:
                    throw new FormatException($"Unsupported geometry '{name}'.");
            }
        }

        /// <summary>
        /// Takes the shared index by ref, which a Func cannot.
        /// </summary>
        private delegate T Reader<out T>(ref int position);

        private static List<T> ReadList<T>(string text, ref int position, Reader<T> read)
        {
            Expect(text, ref position, '(');
            // At least one item is always read, so "()" fails inside the item reader.
            var items = new List<T> { read(ref position) };
            while (PeekChar(text, position) == ',')
            {
                position++;
                items.Add(read(ref position));
            }

            Expect(text, ref position, ')');
            return items;
        }

        private static List<Point> ReadPoints(string text, ref int position) =>
            ReadList(text, ref position, (ref int p) =>
            {
                // Parsed with the invariant culture; a comma ends a word, so a decimal comma such
                // as 1,5 fails.
                var x = decimal.Parse(ReadWord(text, ref p), NumberStyles.Float, CultureInfo.InvariantCulture);
                var y = decimal.Parse(ReadWord(text, ref p), NumberStyles.Float, CultureInfo.InvariantCulture);
                return new Point(x, y);
            });

        /// <summary>
        /// Does not move the caller's index, as position is a copy; '\0' marks the end of the text.
        /// </summary>
        private static char PeekChar(string text, int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
            return position < text.Length ? text[position] : '\0';
        }

        private static void Expect(string text, ref int position, char expected)
        {
            if (PeekChar(text, position) != expected)
                throw new FormatException($"'{expected}' expected at {position}.");
            position = text.IndexOf(expected, position) + 1;
        }

        /// <summary>
        /// Position is passed by value, so the caller's index stays where it was.
        /// </summary>
        private static string PeekWord(string text, int position) => ReadWord(text, ref position).ToUpperInvariant();

        private static string ReadWord(string text, ref int position)
        {
            PeekChar(text, position);
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
            var start = position;
            // A word ends at whitespace, a bracket or a comma, so "LINESTRING(" yields LINESTRING;
            // at a delimiter the word is empty.
            while (position < text.Length && !char.IsWhiteSpace(text[position]) && text[position] is not ('(' or ')' or ','))
                position++;
            return text.Substring(start, position - start);
        }
    }
}
