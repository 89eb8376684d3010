using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// A revision of the document to compare it with.
    /// </summary>
    public class CompareItemViewModel
    {
        public CompareItemViewModel(Document document, DocumentRevision revision)
        {
            Document = document;
            Revision = revision;
        }

        public Document Document { get; }

        public DocumentRevision Revision { get; }

        public string Name => string.Format(Strings.compare_revision, Revision.Number);

        public DateTimeOffset CreatedAt => Revision.CreatedAt;

        public string Author => Revision.Author;
    }
}
