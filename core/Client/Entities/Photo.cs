namespace LannoDor.Client.Entities
{
    /// <summary>
    /// A photo of a project (collection "photos"); its image is the service's file FileId.
    /// </summary>
    public class Photo
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public string FileId { get; set; }
        public string Name { get; set; }
        public PhotoSource Source { get; set; }
        public string CreatedById { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
    }
}
