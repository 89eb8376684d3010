using LannoDor.Core.ViewModels.Annotations;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// What a touch did to the markups: those under it and those it changed.
    /// </summary>
    public class TouchLayerResult
    {
        public static TouchLayerResult None => new();

        public IEnumerable<AnnotationViewModel> TouchedAnnotations { get; init; } = Array.Empty<AnnotationViewModel>();

        public IEnumerable<AnnotationViewModel> ModifiedAnnotations { get; init; } = Array.Empty<AnnotationViewModel>();

        /// <summary>
        /// False when a markup took the gesture, so the viewer must not zoom or pan.
        /// </summary>
        public bool GiveBackTouchToView { get; init; } = true;
    }
}
