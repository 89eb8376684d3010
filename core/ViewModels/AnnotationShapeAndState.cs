using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A shape of the shape picker and its button's state.
    /// </summary>
    public readonly record struct AnnotationShapeAndState(AnnotationType AnnotationType, AnnotationToolState State);
}
