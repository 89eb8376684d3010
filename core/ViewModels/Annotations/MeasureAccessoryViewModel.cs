/*
 * Drives the dialog that overrides the length of a measure's first stroke. Prepare reads the
 * measured length and the effective length from the first stroke of parameter.Measure, showing
 * them in feet when the group displays imperial units and in metres otherwise. Save parses the
 * typed value, converts it back to metres and hands it to AnnotationService.SetLengthOverride for
 * stroke index 0. UseMeasuredCommand passes null to return to the measured length. Both paths
 * close the dialog.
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
    /// Types a length over a measured line, in its group's unit (metres or feet), or goes back to
    /// the measured length.
    /// </summary>
    public class MeasureAccessoryViewModel : BaseViewModel, IMvxViewModel<AnnotationViewModel>
    {
        private readonly AnnotationService _service;
        private readonly IMvxNavigationService _navigationService;
        private string _length;
        private string _errorMessage;

        public MeasureAccessoryViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            _navigationService = navigationService;
            SaveCommand = new MvxAsyncCommand(Save);
            UseMeasuredCommand = new MvxAsyncCommand(() => Apply(null));
            CancelCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public AnnotationViewModel Annotation { get; private set; }

        public string MeasuredText { get; private set; }

        /// <summary>
        /// Without a group, or with any unit other than imperial, lengths are shown in metres.
        /// </summary>
        private bool IsImperial => Annotation?.Group?.DisplayUnitType == DisplayUnitType.Imperial;

        public string Unit => IsImperial ? "ft" : "m";

        public string Length
        {
            get => _length;
            set => SetProperty(ref _length, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand UseMeasuredCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public void Prepare(AnnotationViewModel parameter)
        {
            Annotation = parameter;
            var stroke = parameter.Measure?.Strokes.FirstOrDefault();
            // The measured text uses the current culture with two decimals, so 12.346 m shows as
            // "12.35" or "12,35"; it is null without a measure.
            MeasuredText = stroke?.Length is { } metres ? string.Format(CultureInfo.CurrentCulture, "{0:0.00}", IsImperial ? metres / MeasureViewModel.MetresPerFoot : metres) : null;
            var current = stroke?.EffectiveLength;
            // The editable value is written in the invariant culture so that Save's invariant
            // parse can read it back.
            Length = current is { } value ? string.Format(CultureInfo.InvariantCulture, "{0:0.00}", IsImperial ? value / MeasureViewModel.MetresPerFoot : value) : null;
        }

        private Task Save()
        {
            // An unparsable, zero or negative length shows the error and leaves the dialog open.
            if (!double.TryParse(Length, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value <= 0)
            {
                ErrorMessage = Strings.calibration_error;
                return Task.CompletedTask;
            }

            // The typed feet are converted back to metres, so the service always receives metres.
            return Apply(IsImperial ? value * MeasureViewModel.MetresPerFoot : value);
        }

        private async Task Apply(double? metres)
        {
            // The override applies to stroke 0, the one Prepare read; a null value from
            // UseMeasuredCommand goes back to the measured length.
            _service.SetLengthOverride(Annotation, 0, metres);
            await _navigationService.Close(this);
        }
    }
}
