using System.Drawing;

namespace LannoDor.Client.Entities.SheetText
{
    /// <summary>
    /// A run of text on a page of a document, with its box in document units (the document's
    /// Width × Height).
    /// </summary>
    public class SheetText
    {
        /// <summary>
        /// The page's number, counted from 1.
        /// </summary>
        public int PageIndex { get; set; }
        public string Text { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// The box grown about its centre to at least minWidth × minHeight, kept inside the
        /// document.
        /// </summary>
        public Rectangle ComputeHighlightArea(Document document, float minWidth, float minHeight)
        {
            var width = Math.Max(Width, minWidth);
            var height = Math.Max(Height, minHeight);
            var left = Math.Clamp(X - (width - Width) / 2, 0, Math.Max(0, document.Width - width));
            var top = Math.Clamp(Y - (height - Height) / 2, 0, Math.Max(0, document.Height - height));
            return new Rectangle((int)left, (int)top, (int)Math.Ceiling(width), (int)Math.Ceiling(height));
        }
    }
}
