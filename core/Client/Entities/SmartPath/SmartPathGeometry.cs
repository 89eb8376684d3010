namespace LannoDor.Client.Entities.SmartPath
{
    /// <summary>
    /// A measured takeoff item (linear run or count) of an estimate (service collection
    /// "smartpath-geometries").
    /// </summary>
    public class SmartPathGeometry
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public int PageIndex { get; set; }
        public Guid? TakeoffSnapshotId { get; set; }
        public string GeometryWkt { get; set; }
        public string LineColor { get; set; } = "#000000";
        public float LineWidth { get; set; } = 2;
        /// <summary>
        /// 1 small, 2 medium, 3 large, 4 custom (CustomSymbolSize).
        /// </summary>
        public int SymbolTypeSizeId { get; set; } = 2;
        public float CustomSymbolSize { get; set; }
        public string SymbolTypeUnicode { get; set; }
        /// <summary>
        /// A SmartPathAnnotationType value: Count, Linear or LinearCylinder.
        /// </summary>
        public int DrawingToolId { get; set; }
        public string TakeoffTemplateName { get; set; }
        public List<GeometryProperty> GeometryProperties { get; set; } = new();
    }
}
