namespace LannoDor.Client.Entities.SmartPath
{
    /// <summary>
    /// A takeoff layer of an estimate on a document (service collection "takeoff-snapshots").
    /// </summary>
    public class TakeoffSnapshot
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public string Name { get; set; }
        public string EstimateName { get; set; }
    }
}
