/*
 * Writes the chosen line style and thickness to AnnotationService, which holds them as the current
 * drawing settings. Picking a style closes the popover. Thickness changes keep it open, so the
 * thickness can be adjusted again and again.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The line style and thickness of new markups (and of the selected ones).
    /// </summary>
    public class SelectLineStyleViewModel : BaseViewModel
    {
        private readonly AnnotationService _service;

        public SelectLineStyleViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            SelectLineStyleCommand = new MvxAsyncCommand<LineStyle>(async style =>
            {
                service.CurrentLineStyle = style;
                await navigationService.Close(this);
            });
            SelectThicknessCommand = new MvxCommand<float>(thickness =>
            {
                service.CurrentThickness = thickness;
                // CurrentThickness only reads from the service and has no change notice of its
                // own, so it is raised here for the view to update.
                RaisePropertyChanged(nameof(CurrentThickness));
            });
        }

        public IEnumerable<LineStyle> LineStyles => Enum.GetValues<LineStyle>();

        public LineStyle CurrentLineStyle => _service.CurrentLineStyle;

        public float CurrentThickness => _service.CurrentThickness;

        public MvxAsyncCommand<LineStyle> SelectLineStyleCommand { get; }

        public MvxCommand<float> SelectThicknessCommand { get; }
    }
}
