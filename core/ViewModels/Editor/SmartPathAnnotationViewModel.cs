using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Entities.SmartPath;
using LannoDor.Core.Helpers.Geometries;
using LannoDor.Core.ViewModels.Annotations;
using Point = LannoDor.Client.Entities.Annotations.Point;
using Size = LannoDor.Client.Entities.Annotations.Size;

namespace LannoDor.Core.ViewModels.Editor
{
    /// <summary>
    /// A takeoff markup or measured takeoff item of an estimate, shown read-only over the page.
    /// Its geometry is page-relative well-known text, scaled to the page size.
    /// </summary>
    public class SmartPathAnnotationViewModel : AnnotationViewModel
    {
        public SmartPathAnnotationViewModel(SmartPathAnnotation annotation, Size documentSize, string layerName)
            : base(ToModel(annotation.Id, annotation.GeometryWkt, documentSize, annotation.LineColor, annotation.Text, annotation.FontSize, AnnotationType.SmartPath))
        {
            SmartPathAnnotation = annotation;
            DocumentSize = new Size(documentSize.Width * 2, documentSize.Height * 2);
            LayerName = layerName;
        }

        public SmartPathAnnotationViewModel(SmartPathGeometry geometry, Size documentSize, string layerName)
            : base(ToModel(geometry.Id, geometry.GeometryWkt, documentSize, geometry.LineColor, null, 0, AnnotationType.SmartPathGeometry))
        {
            SmartPathGeometry = geometry;
            DocumentSize = new Size(documentSize.Width * 2, documentSize.Height * 2);
            LayerName = layerName;
            Model.Thickness = geometry.LineWidth;
        }

        public SmartPathAnnotation SmartPathAnnotation { get; }

        public SmartPathGeometry SmartPathGeometry { get; }

        public Guid? TakeoffSnapshotId => SmartPathAnnotation?.TakeoffSnapshotId ?? SmartPathGeometry?.TakeoffSnapshotId;

        /// <summary>
        /// The page size in annotation units (twice page units), which scales the page-relative
        /// geometry as the strokes are.
        /// </summary>
        public Size DocumentSize { get; }

        public string LayerName { get; }

        /// <summary>
        /// Text boxes are drawn with the estimate's own layout.
        /// </summary>
        public bool SmartPath3Enabled => true;

        private double PagePixelsPerPoint => SmartPathAnnotation?.DocumentXRes > 0 ? SmartPathAnnotation.DocumentXRes / 72 : 1;

        public double AuthoredFontSizeInModelUnits => ToModelUnits((SmartPathAnnotation?.FontSize ?? 0) * PagePixelsPerPoint);

        public double ToModelUnits(double pageUnits) => pageUnits * 2;

        /// <summary>
        /// In annotation units; at least two screen pixels at the scale.
        /// </summary>
        public double GetArrowStrokeThickness(double scale) =>
            Math.Max(ToModelUnits((SmartPathAnnotation?.LineWidth ?? Thickness) * PagePixelsPerPoint), 2 / Math.Max(scale, 0.01));

        public double GetArrowHeadLength(double scale) => GetArrowStrokeThickness(scale) * 6;

        public double GetFreehandStrokeThickness() => ToModelUnits((SmartPathAnnotation?.LineWidth ?? Thickness) * PagePixelsPerPoint * 2);

        /// <summary>
        /// In layer units.
        /// </summary>
        public double GetCloudScallopRadius(double scale) => 8 * PagePixelsPerPoint;

        public float GetCountSymbolCustomSize() => SmartPathGeometry?.CustomSymbolSize ?? 0;

        /// <summary>
        /// The dimension's written text, else the distance between its hooks on the page.
        /// </summary>
        public string GetDimensionLength()
        {
            if (!string.IsNullOrEmpty(SmartPathAnnotation?.Text))
                return SmartPathAnnotation.Text;
            var points = Strokes.SelectMany(s => s.Points).ToArray();
            if (points.Length < 2)
                return string.Empty;
            var metres = points[0].DistanceTo(points[1]) * MeasureViewModel.MetresPerUnit(AnnotationService?.Calibration);
            return metres is { } m ? $"{m:0.00} m" : $"{points[0].DistanceTo(points[1]) / 2:0}";
        }

        /// <summary>
        /// Re-centres a symbol's box on the point with the drawn size (annotation units).
        /// </summary>
        public void UpdateCountBoundingBoxWithSize(Point center, float width, float height) =>
            SetModelStroke(center.Offset(-width / 2, -height / 2), center.Offset(width / 2, height / 2));

        public void UpdateLegendBoundingBoxWithSize(int width, int height)
        {
            var origin = GetFirstPoint() ?? new Point();
            SetModelStroke(origin, origin.Offset(width, height));
        }

        private void SetModelStroke(Point a, Point b) => Model.Strokes = new List<Stroke> { new(new[] { a, b }) };

        private static Annotation ToModel(Guid id, string wkt, Size documentSize, string color, string text, float fontSize, AnnotationType type)
        {
            var strokes = new List<Stroke>();
            try
            {
                var geometry = Wellknown.Parse(wkt).Scale((decimal)documentSize.Width * 2, (decimal)documentSize.Height * 2);
                var parts = geometry is GeometryCollection collection ? collection.Geometries : new[] { geometry };
                strokes.AddRange(parts.Select(part => new Stroke(part.GetOrderedPoints().Select(p => new Point((double)p.X, (double)p.Y))))
                    .Where(s => s.Points.Length > 0));
            }
            catch (FormatException)
            {
            }

            return new Annotation { Id = id, Type = type, Color = color, Text = text, FontSize = fontSize, Thickness = 1, Strokes = strokes };
        }
    }
}
