namespace LannoDor.Client.Entities
{
    /// <summary>
    /// A link from an area of a document's page to a page of another document (service collection
    /// "hyperlinks"). The area is in annotation units, twice the viewer's layer units.
    /// </summary>
    public class Hyperlink
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public Guid DocumentId { get; set; }
        public int PageIndex { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public HyperlinkType HyperlinkType { get; set; }
        public HyperlinkShape HyperlinkShape { get; set; }
        /// <summary>
        /// Null until a target is chosen; such a link is never saved.
        /// </summary>
        public Guid? TargetDocumentId { get; set; }
        public int TargetPageIndex { get; set; }

        public Hyperlink Copy() => (Hyperlink)MemberwiseClone();
    }
}
