/*
 * Builds a PDF by hand: lines are wrapped to 100 characters and chunked into pages of 64, each
 * page adds a content stream and a page object, and the Pages object in slot 2 is filled in once
 * its kids are known. Objects are then written in order while their offsets are recorded for the
 * cross-reference table.
 */
using System.Text;

namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// Writes lines of text as a PDF of A4 pages in Helvetica, wrapping long lines. Characters
    /// outside Latin-1 print as '?'.
    /// </summary>
    public static class PdfTextWriter
    {
        private const int LinesPerPage = 64;
        private const int CharsPerLine = 100;

        public static byte[] Write(IEnumerable<string> lines)
        {
            // No lines still give one blank page, as DefaultIfEmpty adds an empty chunk.
            var pages = lines.SelectMany(Wrap).Chunk(LinesPerPage).DefaultIfEmpty(Array.Empty<string>()).ToList();
            // Slot order fixes object numbers: 1 catalog, 2 pages, 3 font, pages from 4.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                // 9 pt text, 11 pt apart, from the top-left margin; ' moves to the next line and shows.
                var content = new StringBuilder("BT /F1 9 Tf 11 TL 40 802 Td\n");
                // Backslashes are escaped before brackets so the escapes added for brackets are
                // not doubled.
                foreach (var line in page.Select(l => new string(l.Select(c => c > '\u00ff' ? '?' : c).ToArray())))
                    content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                content.Append("ET");
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
                // Numbers are index plus one, so for the first page the stream just added is
                // object 4, this page object 5, and kids gets "5 0 R".
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                kids.Add($"{objects.Count} 0 R");
            }
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {kids.Count} >>";

            // One byte a character (Latin-1), so string lengths are byte offsets.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        private static IEnumerable<string> Wrap(string text)
        {
            foreach (var line in (text ?? "").Replace("\r", "").Split('\n'))
            {
                var rest = line;
                while (rest.Length > CharsPerLine)
                {
                    // Searches back from index 100, so a space there still counts; with no space,
                    // or only one at index 0, the line is hard-cut at 100.
                    var cut = rest.LastIndexOf(' ', CharsPerLine);
                    if (cut <= 0)
                        cut = CharsPerLine;
                    yield return rest[..cut];
                    rest = rest[cut..].TrimStart();
                }
                yield return rest;
            }
        }
    }
}
