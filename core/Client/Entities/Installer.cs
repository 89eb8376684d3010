namespace LannoDor.Client.Entities
{
    /// <summary>
    /// An installer of the app published on the service (collection "installers"); its file is the
    /// service's file FileId.
    /// </summary>
    public class Installer
    {
        public string Id { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string FileId { get; set; }
    }
}
