namespace LannoDor.Client.Entities.Annotations
{
    public class HyperlinkInfo
    {
        /// <summary>
        /// The link shows as an icon only, without its cloud and text.
        /// </summary>
        public bool IconMode { get; set; }
        public Guid? TargetDocumentId { get; set; }
        public int TargetPageIndex { get; set; }
    }
}
