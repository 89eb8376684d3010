/*
 * Builds the shape menu once, at construction, from a fixed list of twelve annotation types, and
 * marks the one the AnnotationService has selected. Picking a shape makes it the service's tool
 * and closes the menu.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The shape tools; picking one draws with it.
    /// </summary>
    public class SelectShapeViewModel : BaseViewModel
    {
        /// <summary>
        /// The menu follows the order of this array, and a type missing from it cannot be chosen
        /// here.
        /// </summary>
        private static readonly AnnotationType[] ShapeTypes =
        {
            AnnotationType.Square, AnnotationType.Circle, AnnotationType.Cloud, AnnotationType.Cross, AnnotationType.Checkmark, AnnotationType.Line,
            AnnotationType.PolyLine, AnnotationType.Polygon, AnnotationType.PolyCloud, AnnotationType.Arrow, AnnotationType.Marker, AnnotationType.Highlighter
        };

        public SelectShapeViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            // The selected state is a snapshot read once, so a tool change while the menu is open
            // does not update it.
            Shapes = ShapeTypes.Select(t => new AnnotationShapeAndState(t, service.SelectedAnnotationType == t ? AnnotationToolState.Selected : AnnotationToolState.Normal))
                .ToList();
            SelectShapeCommand = new MvxAsyncCommand<AnnotationShapeAndState>(async shape =>
            {
                service.SelectTool(shape.AnnotationType);
                await navigationService.Close(this);
            });
        }

        public IReadOnlyList<AnnotationShapeAndState> Shapes { get; }

        public MvxAsyncCommand<AnnotationShapeAndState> SelectShapeCommand { get; }
    }
}
