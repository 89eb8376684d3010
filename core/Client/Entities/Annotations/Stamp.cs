namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// An image a project's users put on pages as a stamp (service collection "stamps").
    /// </summary>
    public class Stamp
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public string ImageFileId { get; set; }
        /// <summary>
        /// White pixels of the image are drawn transparent.
        /// </summary>
        public bool TransparentBackground { get; set; }
    }
}
