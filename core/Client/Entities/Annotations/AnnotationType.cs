namespace LannoDor.Client.Entities.Annotations
{
    public enum AnnotationType
    {
        None = 0,
        Square,
        Circle,
        Cloud,
        Cross,
        Checkmark,
        /// <summary>
        /// A straight line between two points.
        /// </summary>
        Line,
        Polyline = Line,
        /// <summary>
        /// An open line through the points tapped in turn.
        /// </summary>
        PolyLine,
        Polygon,
        PolyCloud,
        Arrow,
        Callout,
        Marker,
        Highlighter,
        Text,
        TextBox,
        TextNote,
        BoundingBoxText,
        Rectangle,
        RectangleHighLight,
        Ellipse,
        Tape,
        Ruler,
        Scale,
        Count,
        AutoCount,
        CountMeasure,
        MultiMeasureLink,
        Hyperlink,
        File,
        Photo,
        Picture,
        SelectPhoto,
        Stamp,
        Issue,
        Workflow,
        WorkflowPin,
        EstimateDimension,
        /// <summary>
        /// A takeoff markup (SmartPath annotation) read from the estimate.
        /// </summary>
        SmartPath = 5000,
        /// <summary>
        /// A takeoff geometry: a linear run or a count symbol.
        /// </summary>
        SmartPathGeometry = 5001
    }
}
