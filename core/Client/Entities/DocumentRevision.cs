namespace LannoDor.Client.Entities
{
    /// <summary>
    /// A version of a document (service collection "revisions"): itself a document.
    /// </summary>
    public class DocumentRevision
    {
        public Guid Id { get; set; }
        /// <summary>
        /// The document whose version this is.
        /// </summary>
        public Guid DocumentId { get; set; }
        /// <summary>
        /// The document holding this version.
        /// </summary>
        public Guid RevisionDocumentId { get; set; }
        public int Number { get; set; }
        public string Author { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
    }
}
