namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// A markup on a document's page (service collection "annotations"), in annotation units.
    /// </summary>
    public class Annotation
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        public Guid DocumentId { get; set; }
        public int PageIndex { get; set; }
        public Guid LayerId { get; set; }
        /// <summary>
        /// The measure or count group of a measure or count.
        /// </summary>
        public Guid? GroupId { get; set; }
        public AnnotationType Type { get; set; }
        public string Color { get; set; }
        public float Thickness { get; set; }
        public LineStyle LineStyle { get; set; }
        public List<Stroke> Strokes { get; set; } = new();
        public string Text { get; set; }
        public float FontSize { get; set; }
        /// <summary>
        /// Degrees, clockwise.
        /// </summary>
        public float Rotation { get; set; }
        /// <summary>
        /// The viewer's scale when the markup was drawn.
        /// </summary>
        public float InitialScale { get; set; } = 1;
        public bool IsClosed { get; set; }
        public bool IsFilled { get; set; }
        public bool IsMeasure { get; set; }
        /// <summary>
        /// Lengths typed over the measured ones, per segment, in metres.
        /// </summary>
        public List<double?> LengthOverrides { get; set; } = new();
        public TextInfo TextInfo { get; set; }
        public HyperlinkInfo HyperlinkInfo { get; set; }
        public CountInfo CountInfo { get; set; }
        public Guid? StampId { get; set; }
        public List<string> PhotoIds { get; set; } = new();
        public Guid? IssueId { get; set; }
        public string OwnerId { get; set; }
        public string OwnerName { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }

        public Annotation Copy()
        {
            var copy = (Annotation)MemberwiseClone();
            copy.Strokes = Strokes.Select(s => s.Copy()).ToList();
            copy.LengthOverrides = LengthOverrides.ToList();
            copy.PhotoIds = PhotoIds.ToList();
            return copy;
        }
    }
}
