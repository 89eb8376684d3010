namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// A named, coloured group of a document's measures or counts (service collection
    /// "measure-groups").
    /// </summary>
    public class MeasureGroup
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCountGroup { get; set; }
        public CountType CountType { get; set; }
        public DisplayUnitType DisplayUnitType { get; set; } = DisplayUnitType.Metric;
    }
}
