using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// A revision of the document to compare it with, or another drawing of the project.
    /// </summary>
    public class CompareItemViewModel
    {
        private readonly string _name;

        public CompareItemViewModel(Document document, DocumentRevision revision)
        {
            Document = document;
            Revision = revision;
        }

        /// <summary>
        /// Another drawing, compared as if it were a revision.
        /// </summary>
        public CompareItemViewModel(Document document, Document other) : this(document, new DocumentRevision { DocumentId = other.Id, RevisionDocumentId = other.Id }) =>
            _name = other.Name;

        public Document Document { get; }

        public DocumentRevision Revision { get; }

        public string Name => _name ?? string.Format(Strings.compare_revision, Revision.Number);

        public DateTimeOffset CreatedAt => Revision.CreatedAt;

        public string Author => Revision.Author;
    }
}
