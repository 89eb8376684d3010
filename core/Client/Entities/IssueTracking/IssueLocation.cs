namespace LannoDor.Client.Entities.IssueTracking
{
    /// <summary>
    /// Where an issue sits on a document: page (from 0) and point in document units.
    /// </summary>
    public class IssueLocation
    {
        public Guid DocumentId { get; set; }
        public string DocumentName { get; set; }
        public int PageIndex { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
    }
}
