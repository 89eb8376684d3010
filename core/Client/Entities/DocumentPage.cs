namespace LannoDor.Client.Entities
{
    /// <summary>
    /// A page of a document: its image, stored as a file, and the text on it.
    /// </summary>
    public class DocumentPage
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        /// <summary>
        /// Counted from 1.
        /// </summary>
        public int Number { get; set; }
        public string ImageFileId { get; set; }
        /// <summary>
        /// The image's size in pixels.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public List<SheetText.SheetText> Texts { get; set; } = new();
    }
}
