using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.ViewModels.Annotations;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Draws markups on the platform's canvases. A context names a pair of canvases (the page's
    /// markups and the selection handles); a blank context is the document viewer's, "Main".
    /// </summary>
    public interface IAnnotationManager
    {
        void SetAnnotationManagerContext(string context, object mainContainer, object editionContainer);

        Size GetCanvasSize(string context);

        void Reset(string context, bool removeContext = false);

        void Add(AnnotationViewModel[] annotationModels, Guid layerId, bool isLayerVisible);

        void Remove(AnnotationViewModel[] annotationModels, Guid layerId);

        void SelectAnnotation(Guid id, string context = "");

        void UnselectAnnotation(Guid id, string context = "");

        void UpdateAnnotationsVisibilityForLayer(Guid id);

        void UpdateAnnotationsVisibilityForSmartPathLayer(Guid id);

        void DeleteLayer(Guid layerId);

        void SetScale(float scale, string context = "");

        void RedrawAll(string context = "");

        float GetScale(string context = "");

        void ResetZoom(string context = "");

        float GetZoom(string context = "");

        void Draw(Guid id, string context, bool updatePath = false);

        void Draw(IEnumerable<Guid> ids, string context, bool updatePath = false);

        object GetPhysicalAnnotation(Guid id, string context);

        /// <summary>
        /// While animated, the selection handles are only moved, not rebuilt.
        /// </summary>
        void SetEditionContainerAnimationState(bool animate, string contextId = "");

        /// <summary>
        /// While animated nothing is redrawn; everything is redrawn once the animation ends.
        /// </summary>
        void SetContainersAnimationState(bool isAnimated, string context = "");

        /// <summary>
        /// Where a popup about the markup is anchored: a platform rectangle, or null.
        /// </summary>
        object GetAccessoryPositionRect(AnnotationViewModel annotation);

        /// <summary>
        /// Measures the drawn area of a closed markup into its Measure.AreaInPixels.
        /// </summary>
        void CountPixelsForArea(CancellationToken ct, Guid id, string context);

        bool IsAnnotationInsideContainer(AnnotationViewModel annotation, string context);

        void SetAnnotationSubElements(Guid id, string groupName, params object[] subElements);

        void DrawAnnotationSubElements(Guid id, string groupName, bool isVisible);

        Point GetCenterOfDocumentViewer(string context = "Main");
    }
}
