using System.Globalization;
using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// The lengths, perimeter and area of a measure, in the group's unit, from the page's
    /// calibration; before the page is calibrated its lengths ask for a calibration.
    /// </summary>
    public class MeasureViewModel
    {
        public const double MetresPerFoot = 0.3048;

        private readonly double? _metresPerUnit;
        private readonly DisplayUnitType _display;
        private readonly AnnotationViewModel _annotation;

        public MeasureViewModel(AnnotationViewModel annotation, Calibration calibration, DisplayUnitType display)
        {
            _annotation = annotation;
            _display = display;
            _metresPerUnit = MetresPerUnit(calibration);
            var overrides = annotation.Model.LengthOverrides;
            Strokes = annotation.GetLines().Select((line, i) =>
            {
                var lengthOverride = i < overrides.Count ? overrides[i] : null;
                var length = line.Length * _metresPerUnit;
                return new MeasureStrokeViewModel(i, line.Length, length, lengthOverride, FormatLength(lengthOverride ?? length, _display));
            }).ToList();
        }

        public IEnumerable<MeasureStrokeViewModel> Strokes { get; }

        public bool NeedsCalibration => _metresPerUnit == null;

        /// <summary>
        /// The drawn area in square annotation units, when the platform measured it; 0 until then.
        /// </summary>
        public decimal AreaInPixels { get; set; }

        /// <summary>
        /// In metres; null before the page is calibrated and no length was typed.
        /// </summary>
        public double? TotalLength => Strokes.Any(s => s.EffectiveLength == null) ? null : Strokes.Sum(s => s.EffectiveLength);

        public string TotalLengthText => FormatLength(TotalLength, _display);

        /// <summary>
        /// In metres: an ellipse's perimeter, else the total length; null before calibration.
        /// </summary>
        public double? PerimeterLength => _annotation.AnnotationType == AnnotationType.Ellipse ? EllipsePerimeter() * _metresPerUnit : TotalLength;

        public string Perimeter => FormatLength(PerimeterLength, _display);

        public string Area => _metresPerUnit is { } m ? FormatArea(ModelArea() * m * m) : Strings.measure_calibration_required;

        /// <summary>
        /// Metres per annotation unit; null without a usable calibration.
        /// </summary>
        public static double? MetresPerUnit(Calibration calibration) =>
            calibration == null || calibration.ModelLength <= 0 || calibration.RealLength <= 0
                ? null
                : calibration.RealLength * (calibration.Unit == UnitType.Imperial ? MetresPerFoot : 1) / calibration.ModelLength;

        public static string FormatLength(double? metres, DisplayUnitType display)
        {
            if (metres is not { } m)
                return Strings.measure_calibration_required;
            if (display == DisplayUnitType.Imperial)
            {
                var inches = (int)Math.Round(m / MetresPerFoot * 12);
                return $"{inches / 12}' {inches % 12}\"";
            }

            return string.Format(CultureInfo.CurrentCulture, "{0:0.00} m", m);
        }

        private string FormatArea(double squareMetres) =>
            _display == DisplayUnitType.Imperial
                ? string.Format(CultureInfo.CurrentCulture, "{0:0.00} ft²", squareMetres / (MetresPerFoot * MetresPerFoot))
                : string.Format(CultureInfo.CurrentCulture, "{0:0.00} m²", squareMetres);

        private double ModelArea()
        {
            if (AreaInPixels > 0)
                return (double)AreaInPixels;
            var box = _annotation.BoundingBox;
            if (_annotation.AnnotationType == AnnotationType.Ellipse)
                return box == null ? 0 : Math.PI * box.Width * box.Height / 4;
            var points = _annotation.Strokes.FirstOrDefault()?.Points ?? Array.Empty<Point>();
            // Shoelace formula over the closed outline.
            return Math.Abs(points.Select((p, i) => p.X * points[(i + 1) % points.Length].Y - points[(i + 1) % points.Length].X * p.Y).Sum()) / 2;
        }

        private double EllipsePerimeter()
        {
            var box = _annotation.BoundingBox;
            if (box == null)
                return 0;
            var (a, b) = (box.Width / 2d, box.Height / 2d);
            return Math.PI * (3 * (a + b) - Math.Sqrt((3 * a + b) * (a + 3 * b)));
        }
    }
}
