namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// The scale of a document's page (service collection "calibrations"): ModelLength annotation
    /// units measure RealLength in Unit (metres or feet).
    /// </summary>
    public class Calibration
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public int PageIndex { get; set; }
        public double ModelLength { get; set; }
        public double RealLength { get; set; }
        public UnitType Unit { get; set; }
        /// <summary>
        /// The 1:N drawing ratio when the scale was set from it.
        /// </summary>
        public double? Ratio { get; set; }
    }
}
