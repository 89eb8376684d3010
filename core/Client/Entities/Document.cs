namespace LannoDor.Client.Entities
{
    public class Document
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        /// <summary>
        /// Null for a document at the project's top level.
        /// </summary>
        public Guid? FolderId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// With the dot, e.g. ".pdf".
        /// </summary>
        public string FileExtension { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public int Rotation { get; set; }
        /// <summary>
        /// Greater than 0 when the sheet has tiles.
        /// </summary>
        public int TilesSize { get; set; }
        public bool IsMultipage { get; set; }
        public bool HyperlinksParsed { get; set; }
        /// <summary>
        /// The account may see the document in the list but not open it.
        /// </summary>
        public bool IsRestricted { get; set; }
    }
}
