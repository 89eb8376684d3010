using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Client.Extensions
{
    public static class AnnotationTypeExtensions
    {
        /// <summary>
        /// Takeoff markups come from an estimate: they are shown, never edited here.
        /// </summary>
        public static bool IsTakeOffAnnotation(this AnnotationType type) =>
            type is AnnotationType.SmartPath or AnnotationType.SmartPathGeometry or AnnotationType.EstimateDimension;
    }
}
