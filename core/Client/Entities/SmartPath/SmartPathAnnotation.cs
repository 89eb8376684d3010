namespace LannoDor.Client.Entities.SmartPath
{
    /// <summary>
    /// A takeoff markup of an estimate on a document's page (service collection
    /// "smartpath-annotations"). GeometryWkt is in page-relative units (0..1).
    /// </summary>
    public class SmartPathAnnotation
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public int PageIndex { get; set; }
        public Guid? TakeoffSnapshotId { get; set; }
        public SmartPathAnnotationType SmartPathAnnotationType { get; set; }
        public string GeometryWkt { get; set; }
        public string Text { get; set; }
        public float FontSize { get; set; } = 20;
        public string TextColor { get; set; } = "#000000";
        public string FillColor { get; set; } = "trans";
        public string LineColor { get; set; } = "#000000";
        public float LineWidth { get; set; } = 1;
        /// <summary>
        /// The page width in points and its resolution when the estimate was made.
        /// </summary>
        public double DocumentWidth { get; set; }
        public double DocumentXRes { get; set; } = 72;
        public string Author { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
    }
}
