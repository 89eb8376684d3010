/*
 * Drives the page calibration dialog. When it is prepared with a drawn line, Save pairs the length
 * of that line's first segment with the typed real length. When it is prepared with null, Save
 * turns a typed 1:N ratio into an equivalent calibration of a fixed reference length. Both paths
 * end in AnnotationService.SetCalibration. The constructor pre-fills the unit and the ratio from
 * the service's current calibration. Bad input sets ErrorMessage and keeps the dialog open, and a
 * successful save closes it.
 */
using System.Globalization;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// Sets the page's scale: the real length of the calibration line just drawn, or the drawing's
    /// 1:N ratio at the page's resolution.
    /// </summary>
    public class CalibrationAndRatioViewModel : BaseViewModel, IMvxViewModel<AnnotationViewModel>
    {
        /// <summary>
        /// Converts inches to metres in the ratio calculation.
        /// </summary>
        private const double MetresPerInch = 0.0254;

        private readonly AnnotationService _service;
        private readonly IMvxNavigationService _navigationService;
        private string _realLength;
        private string _ratio;
        private bool _isMetric = true;
        private string _errorMessage;

        public CalibrationAndRatioViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            _navigationService = navigationService;
            SaveCommand = new MvxAsyncCommand(Save);
            CancelCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
            // Only the unit and the ratio are pre-filled; RealLength starts empty.
            var calibration = service.Calibration;
            if (calibration != null)
            {
                IsMetric = calibration.Unit == UnitType.Metric;
                Ratio = calibration.Ratio?.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The calibration line; null when the ratio is set from the sidebar.
        /// </summary>
        public AnnotationViewModel Line { get; private set; }

        public bool HasLine => Line != null;

        public string RealLength
        {
            get => _realLength;
            set => SetProperty(ref _realLength, value);
        }

        public string Ratio
        {
            get => _ratio;
            set => SetProperty(ref _ratio, value);
        }

        public bool IsMetric
        {
            get => _isMetric;
            set
            {
                SetProperty(ref _isMetric, value);
                // IsImperial is derived, so it is raised as well to keep both unit toggles in
                // step.
                RaisePropertyChanged(nameof(IsImperial));
            }
        }

        public bool IsImperial
        {
            get => !IsMetric;
            set => IsMetric = !value;
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        /// <summary>
        /// A null parameter selects ratio mode.
        /// </summary>
        public void Prepare(AnnotationViewModel parameter) => Line = parameter;

        private async Task Save()
        {
            var unit = IsMetric ? UnitType.Metric : UnitType.Imperial;
            // Line mode needs a first segment of positive length and a positive real length; if a
            // line exists but the input is bad, the ratio branch is skipped and the error shows.
            if (Line?.GetLines().FirstOrDefault() is { Length: > 0 } line && Parse(RealLength) is { } real)
            {
                await _service.SetCalibration(line.Length, real, unit);
            }
            else if (!HasLine && Parse(Ratio) is { } ratio)
            {
                // Annotation units are half page pixels; the page's pixels per inch come from its
                // image width against the document's width in points.
                var document = _service.Document;
                // At 72 points per inch, a 1224-pixel image of a 612-point-wide document gives 144
                // pixels per inch; if either width is missing, 72 is used.
                var pixelsPerInch = document.Width > 0 && _service.PageSize.Width > 0 ? 72 * _service.PageSize.Width / document.Width : 72;
                // At ratio 100 and 144 pixels per inch, one unit is 100 × 0.0254 / 144 / 2, about
                // 0.00882 m.
                var metresPerUnit = ratio * MetresPerInch / pixelsPerInch / 2;
                const double modelLength = 1000;
                // A 1000-unit reference line then stands for about 8.82 m, divided by metres per
                // foot for imperial; the ratio is also passed, which the constructor later reads
                // back.
                var length = modelLength * metresPerUnit / (IsMetric ? 1 : MeasureViewModel.MetresPerFoot);
                await _service.SetCalibration(modelLength, length, unit, ratio);
            }
            else
            {
                ErrorMessage = Strings.calibration_error;
                return;
            }

            await _navigationService.Close(this);
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same in every locale; zero, negative or
        /// unparsable input gives null.
        /// </summary>
        private static double? Parse(string text) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && value > 0 ? value : null;
    }
}
