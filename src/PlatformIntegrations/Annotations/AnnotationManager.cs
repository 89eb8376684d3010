/*
 * Keeps WPF views of annotation view models on named pairs of canvases: a main canvas holds the
 * annotation shapes, arrow text accessories and sub-elements, and an edition canvas holds the
 * selection decorators of annotations being edited. Callers register the canvases with
 * SetAnnotationManagerContext, feed models in with Add, and then drive updates through SetScale,
 * Draw, selection, visibility and removal calls. Every annotation, whatever its context, is kept
 * in the single shared Layers list as an AnnotationMetadata that pairs its model with its view and
 * its layer and canvas ids. Adding, removing, drawing and sub-element placement are handed to
 * MainThreadGuard with the MvvmCross main-thread dispatcher and are not awaited, so those calls
 * return before the canvases change. GetContext maps a blank name to "Main" and creates a context
 * the first time a name is used.
 */
#nullable enable
#pragma warning disable 1591 //Don't check xml comments
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MvvmCross.Base;
using MvvmCross;
using LannoDor.Behaviors; // For CanvasEx.ContainerIdProperty
using LannoDor.Client;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Controls.ViewerControls;
using LannoDor.Core.Extensions;
using LannoDor.Core.Helpers;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Extensions;
using LannoDor.Logging;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using AnnotationPoint = LannoDor.Client.Entities.Annotations.Point;
using AnnotationSize = LannoDor.Client.Entities.Annotations.Size;
using DocumentViewer = LannoDor.Controls.ViewerControls.DocumentViewer;

namespace LannoDor.PlatformIntegrations.Annotations;

public class AnnotationManager : IAnnotationManager
{
    /// <summary>
    /// Draw compares these against the integer value of the model's AnnotationType to pick the
    /// smart-path update branches.
    /// </summary>
    private const int AreaDeductionType = 5000;
    private const int ConstructionLineType = 5001;

    private readonly Logging.ILogger _logger;
    /// <summary>
    /// Resolved from the MvvmCross IoC container on first use, so the container must be set up
    /// before anything is dispatched.
    /// </summary>
    private IMvxMainThreadAsyncDispatcher Dispatcher => _dispatcherInstance.Value;

    private AnnotationService AnnotationService => _annotationServiceInstance.Value;

    /// <summary>
    /// One flat list for all layers and contexts; lookups by annotation id or layer id are linear
    /// scans, and an entry leaves the list when its annotation is removed.
    /// </summary>
    private IList<AnnotationMetadata> Layers { get; }

    private readonly Lazy<IMvxMainThreadAsyncDispatcher> _dispatcherInstance =
        new Lazy<IMvxMainThreadAsyncDispatcher>(() => Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>());

    private readonly Lazy<AnnotationService> _annotationServiceInstance =
        new Lazy<AnnotationService>(() => Mvx.IoCProvider.Resolve<AnnotationService>());

    /// <summary>
    /// Keyed by context name; entries are created by GetContext and removed by Reset when
    /// removeContext is set.
    /// </summary>
    private Dictionary<string, AnnotationManagerContext<Canvas>> Contexts = new Dictionary<string, AnnotationManagerContext<Canvas>>();

    /// <summary>
    /// Name used when a public method receives an empty context; cleared by Reset when that context
    /// is reset.
    /// </summary>
    private string _currentContext = "";

    /// <summary>
    /// Keys come from GetSubElementsKey, so every group of one annotation shares the
    /// "_subelements_{id:N}" prefix and can be found by a StartsWith match.
    /// </summary>
    private readonly Dictionary<string, object[]> _annotationSubElements = new Dictionary<string, object[]>();

    public AnnotationManager(Logging.ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.GetLogger<AnnotationManager>();
        Layers = new List<AnnotationMetadata>();
    }

    /// <summary>
    /// Returns early only when both containers are given, the context is already current and the
    /// same main canvas is passed again; any other call overwrites both containers, and an object
    /// that is not a Canvas is stored as null.
    /// </summary>
    public void SetAnnotationManagerContext(string context, object? mainContainer, object? editionContainer)
    {
        if (mainContainer != null
            && editionContainer != null
            && _currentContext == context
            && ReferenceEquals(mainContainer, GetContext(context).MainContainer))
        {
            return;
        }

        _currentContext = context;
        GetContext(_currentContext).MainContainer = mainContainer as Canvas;
        GetContext(_currentContext).EditionContainer = editionContainer as Canvas;
    }

    public AnnotationSize GetCanvasSize(string context)
    {
        // Needs a registered main container; sizes come from ActualWidth and ActualHeight, so they
        // are zero before the canvas has been laid out.
        return new AnnotationSize((float)GetContext(context).MainContainer.ActualWidth, (float)GetContext(context).MainContainer.ActualHeight);
    }

    public void Reset(string context, bool removeContext = false)
    {
        // An empty string means the current context, while a null or blank name that is not empty
        // is kept and then stops the reset below.
        context = context != string.Empty ? context : _currentContext;

        if (string.IsNullOrWhiteSpace(context))
        {
            return;
        }

        // With no annotations at all there is nothing to clear, so only the optional context
        // removal is done.
        if (!Layers.Any())
        {
            if (removeContext)
            {
                Contexts.Remove(context);
            }

            return;
        }

        var contextData = GetContext(context);
        // GetContext creates a missing context, so this check in practice bails out when no main
        // canvas with a dispatcher is registered.
        if (contextData?.MainContainer?.Dispatcher == null)
        {
            if (removeContext)
            {
                Contexts.Remove(context);
            }

            return;
        }

        // Runs on the UI thread with the annotations selected before dispatching; each Remove call
        // schedules its own work, and one failing removal is logged without stopping the others.
        void Execution(AnnotationMetadata[] existingAnnotations)
        {
            foreach (var annotation in existingAnnotations)
            {
                try
                {
                    Remove(annotation);
                }
                catch (Exception ex)
                {
                    ex.LogException($"AnnotationManager.Reset: failed to remove {annotation?.Model?.Id} ({annotation?.Model?.AnnotationType})");
                }
            }

            var ctx = GetContext(context);
            if (ctx == null)
            {
                return;
            }

            // Clearing both canvases also drops decorators, accessories and sub-elements that were
            // not tied to a removed annotation.
            ctx.MainContainer?.Children.Clear();
            ctx.EditionContainer?.Children.Clear();

            // Redraws whatever still belongs to this context's canvas, since the Clear above
            // removed their views too.
            RedrawAll(context);

            if (removeContext)
            {
                // Detaching the canvases and dropping the context is scheduled as its own
                // main-thread task and not awaited.
                Dispatcher.ExecuteOnMainThreadAsync(() =>
                {
                    ctx.MainContainer = null;
                    ctx.EditionContainer = null;
                    Contexts.Remove(ctx.Id);
                }).FireAndForget();
            }

            if (_currentContext == context)
            {
                _currentContext = "";
            }
        }

        // Taken as an array before dispatching, so later changes to Layers do not alter which
        // annotations this reset removes.
        var layersToRemove = Layers.Where(l => l.Model?.AnnotationManagerContextId == context).ToArray();
        MainThreadGuard.RunAsync(Dispatcher, _logger, () => Execution(layersToRemove),
            $"AnnotationManager.Reset off-dispatcher for {context}").FireAndForget();
    }

    private IEnumerable<AnnotationMetadata> GetAnnotationsForLayer(Guid layerId)
    {
        return Layers.Where(data => data.LayerId == layerId);
    }

    /// <summary>
    /// Matches smart-path models whose geometry or annotation carries the given takeoff snapshot
    /// id; other models fall out because the cast gives null.
    /// </summary>
    private IEnumerable<AnnotationMetadata> GetAnnotationsForSmartPathLayer(Guid layerId)
    {
        return Layers.Where(a => ((a.Model as SmartPathAnnotationViewModel)?.SmartPathGeometry?.TakeoffSnapshotId == layerId) ||
                                ((a.Model as SmartPathAnnotationViewModel)?.SmartPathAnnotation?.TakeoffSnapshotId == layerId));
    }

    /// <summary>
    /// The context and main canvas are read from the first model only, and every new entry is
    /// stamped with that canvas's container id, or Guid.Empty when it has none.
    /// </summary>
    public void Add(AnnotationViewModel[] annotationModels, Guid layerId, bool isLayerVisible) //all annotations are from same layer
    {
        if (!annotationModels.Any())
        {
            return;
        }

        var context = annotationModels.FirstOrDefault()?.AnnotationManagerContextId!;
        var mainContainer = GetContext(context).MainContainer;
        MainThreadGuard.RunAsync(Dispatcher, _logger, () =>
        {
            // Read inside the dispatched action because a dependency property is read on the UI
            // thread.
            var canvasId = mainContainer?.GetValue(CanvasEx.ContainerIdProperty) as Guid? ?? Guid.Empty;

            foreach (var model in annotationModels)
            {
                try
                {
                    var annotationData = new AnnotationMetadata
                    {
                        View = model.ToAnnotationView(GetScale(context)),
                        LayerId = layerId,
                        TextViewForArrow = model.ToAnnotationTextAccessory(),
                        IsEditing = model.IsSelected && !model.IsCount,
                        Model = model,
                        CanvasId = canvasId
                    };
                    // Issues and workflow pins ignore layer visibility and are hidden only by the
                    // filter; for example a pin on a hidden layer with IsHiddenByFilter false
                    // stays visible, while a plain annotation on that layer is hidden.
                    var hidden = annotationData.Model.IsIssue || annotationData.Model.IsWorkflowPin ? annotationData.Model.IsHiddenByFilter : annotationData.Model.IsHiddenByFilter || !isLayerVisible;
                    SetAnnotationVisibility(annotationData, !hidden);

                    // The view is added here even when hidden; visibility is carried by the
                    // Visibility and IsHitTestVisible set just above.
                    mainContainer?.Children.Add(annotationData.View);
                    DrawTextAnnotationAccessory(annotationData);

                    // Added to Layers before Draw, because Draw finds annotations through Layers
                    // and does nothing for ids it cannot find.
                    Layers.Add(annotationData);

                    if (isLayerVisible)
                    {
                        // Draw is skipped for hidden layers; SetAnnotationVisibility redraws the
                        // annotation later when its collapsed view turns visible.
                        Draw(annotationData.Model.Id, annotationData.Model.AnnotationManagerContextId, annotationData.Model.HasAccessoryBehavior);
                    }
                }
                catch (Exception ex)
                {
                    ex.LogException($"AnnotationManager.Add: failed for {model?.Id} ({model?.AnnotationType})");
                }
            }
        }, $"AnnotationManager.Add off-dispatcher for layer {layerId}").FireAndForget();
    }

    /// <summary>
    /// Removes one annotation's view, text accessory, sub-elements and, when editing, its
    /// decorator, then clears the entry's references; the context is resolved before dispatch while
    /// the model is still set.
    /// </summary>
    private void Remove(AnnotationMetadata annotation)
    {
        var context = GetContext(annotation.Model.AnnotationManagerContextId);
        MainThreadGuard.RunAsync(Dispatcher, _logger, () =>
        {
            var mainContainer = context.MainContainer;
            var editionContainer = context.EditionContainer;

            if (annotation.IsEditing)
            {
                RemoveSelectionDecorator(editionContainer, annotation.Model.Id);
            }

            mainContainer.Children.Remove(annotation.View);
            // Runs before Layers.Remove because RemoveAllSubElements finds the annotation's
            // context through its entry in Layers.
            RemoveAllSubElements(annotation.Model.Id);

            if (annotation.TextViewForArrow != null)
            {
                mainContainer.Children.Remove(annotation.TextViewForArrow);
            }

            Layers.Remove(annotation);

            annotation.View = null;
            annotation.Model = null;
            annotation.TextViewForArrow = null;
        }, $"AnnotationManager.Remove off-dispatcher for {annotation.Model?.Id}").FireAndForget();
    }

    /// <summary>
    /// Only annotations of the given layer whose ids match one of the models are removed; a single
    /// match goes through the per-annotation path.
    /// </summary>
    public void Remove(AnnotationViewModel[] annotationModels, Guid layerId)
    {
        var annotationsToRemove = GetAnnotationsForLayer(layerId).Where(data => annotationModels.Any(model =>
            model.Id == data.Model.Id)).ToArray();

        if (!annotationsToRemove.Any())
        {
            return;
        }

        if (annotationsToRemove.Length == 1)
        {
            Remove(annotationsToRemove.First());
            return;
        }

        // All removed annotations are taken to share the context of the first match.
        var context = annotationsToRemove.First().Model.AnnotationManagerContextId;

        MainThreadGuard.RunAsync(Dispatcher, _logger, () =>
        {
            var mainContainer = GetContext(context).MainContainer;
            var editionContainer = GetContext(context).EditionContainer;

            foreach (var annotation in annotationsToRemove)
            {
                try
                {
                    if (annotation.IsEditing)
                    {
                        RemoveSelectionDecorator(editionContainer, annotation.Model.Id);
                    }

                    Layers.Remove(annotation);
                    RemoveAllSubElements(annotation.Model.Id);

                    annotation.View = null;
                    annotation.Model = null;
                    annotation.TextViewForArrow = null;
                }
                catch (Exception ex)
                {
                    ex.LogException($"AnnotationManager.Remove: failed for {annotation?.Model?.Id} ({annotation?.Model?.AnnotationType})");
                }
            }

            // Views are not removed one by one; the whole main canvas is cleared and RedrawAll
            // puts back the views of annotations still in Layers.
            mainContainer.Children.Clear();
            RedrawAll(context);
        }, $"AnnotationManager.Remove off-dispatcher for layer {layerId}").FireAndForget();
    }

    /// <summary>
    /// Decorators are named "_" plus the hyphen-free id, the same name CreateSelectionDecorator
    /// gives them.
    /// </summary>
    private static void RemoveSelectionDecorator(Canvas editionContainer, Guid annotationId)
    {
        var decorator = editionContainer.Children.OfType<AnnotationSelectionDecorator>()
            .FirstOrDefault(asd => asd.Name == $"_{annotationId:N}");
        if (decorator != null)
        {
            editionContainer.Children.Remove(decorator);
        }
    }

    /// <summary>
    /// Gathers every sub-element group stored for the id, removes those elements from the
    /// annotation's main canvas, then forgets the groups.
    /// </summary>
    private void RemoveAllSubElements(Guid id)
    {
        // The array copy lets the keys be removed from the dictionary in the loop at the end.
        var badgeKeys = _annotationSubElements.Keys.Where(k => k.StartsWith($"_subelements_{id:N}")).ToArray();
        foreach (var uiElement in badgeKeys
                     .SelectMany(k => _annotationSubElements[k])
                     .Cast<FrameworkElement>()
                     .ToArray())
        {
            // Looks the context up again through Layers; when the annotation is no longer listed,
            // the elements stay on the canvas but their keys are still dropped below.
            var annotationId = Layers.FirstOrDefault(l => l.Model?.Id == id)?.Model?.AnnotationManagerContextId;

            if (annotationId != null)
            {
                GetContext(annotationId).MainContainer.Children.Remove(uiElement);
            }
        }

        foreach (var badgeKey in badgeKeys)
        {
            _annotationSubElements.Remove(badgeKey);
        }
    }

    /// <summary>
    /// The context argument is not used; the annotation is found by id alone across all contexts,
    /// and an unknown id is ignored.
    /// </summary>
    public void SelectAnnotation(Guid id, string context = "")
    {
        var annotationData = FindAnnotation(id);

        if (annotationData == null)
        {
            return;
        }

        annotationData.IsEditing = true;
        DrawOnEditingCanvas(annotationData);
    }

    /// <summary>
    /// Clearing IsEditing makes DrawOnEditingCanvas take its removal branch and drop the decorator.
    /// </summary>
    public void UnselectAnnotation(Guid id, string context = "")
    {
        var annotationData = FindAnnotation(id);

        if (annotationData == null)
        {
            return;
        }

        annotationData.IsEditing = false;
        DrawOnEditingCanvas(annotationData);
    }

    public void UpdateAnnotationsVisibilityForLayer(Guid id)
    {
        UpdateAnnotationsVisibility(GetAnnotationsForLayer(id));
    }

    public void UpdateAnnotationsVisibilityForSmartPathLayer(Guid id)
    {
        UpdateAnnotationsVisibility(GetAnnotationsForSmartPathLayer(id));
    }

    /// <summary>
    /// Each annotation's visibility follows its model's IsVisible, which may re-run Draw for
    /// annotations that become visible.
    /// </summary>
    private void UpdateAnnotationsVisibility(IEnumerable<AnnotationMetadata> annotations)
    {
        annotations.Do(a =>
        {
            SetAnnotationVisibility(a, a.Model.IsVisible);
        });
    }

    private void SetAnnotationVisibility(AnnotationMetadata annotation, bool isVisible)
    {
        // A redraw is needed only on the change from Collapsed to visible, so an annotation that
        // was hidden picks up any drawing work skipped while it was hidden.
        var redraw = annotation.View.Visibility == Visibility.Collapsed && isVisible;
        annotation.View.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        annotation.View.IsHitTestVisible = isVisible;
        // Sub-elements follow the annotation but are set to Hidden rather than Collapsed.
        ToggleSubElementsVisibility(annotation.Model.Id, isVisible);

        if (annotation.TextViewForArrow != null)
        {
            annotation.TextViewForArrow.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            annotation.TextViewForArrow.IsHitTestVisible = isVisible;
        }

        if (redraw)
        {
            Draw(annotation.Model.Id, annotation.Model.AnnotationManagerContextId);
        }
    }

    /// <summary>
    /// Strips every annotation of the layer from both canvases, including any selection decorator
    /// and sub-elements, and drops it from Layers; failures are logged per annotation.
    /// </summary>
    public void DeleteLayer(Guid layerId)
    {
        var layer = GetAnnotationsForLayer(layerId).ToArray();

        if (layer.Length == 0)
        {
            return;
        }

        MainThreadGuard.RunAsync(Dispatcher, _logger, () =>
        {
            foreach (var annotation in layer)
            {
                try
                {
                    var manager = annotation.Model.AnnotationManagerContextId;
                    GetContext(manager).MainContainer.Children.Remove(annotation.View);

                    if (annotation.TextViewForArrow != null)
                    {
                        GetContext(manager).MainContainer.Children.Remove(annotation.TextViewForArrow);
                    }

                    // The view is also removed from the edition canvas, a no-op when it is not a
                    // child there.
                    GetContext(manager).EditionContainer.Children.Remove(annotation.View);
                    RemoveSelectionDecorator(GetContext(manager).EditionContainer, annotation.Model.Id);
                    // Like the single Remove, this runs before Layers.Remove so the sub-element
                    // cleanup can still find the context.
                    RemoveAllSubElements(annotation.Model.Id);

                    Layers.Remove(annotation);
                    annotation.Model = null;
                    annotation.View = null;
                    annotation.TextViewForArrow = null;
                }
                catch (Exception ex)
                {
                    ex.LogException($"AnnotationManager.DeleteLayer: failed for {annotation?.Model?.Id} ({annotation?.Model?.AnnotationType})");
                }
            }
        }, $"AnnotationManager.DeleteLayer off-dispatcher for layer {layerId}").FireAndForget();
    }

    /// <summary>
    /// Never returns null: a blank name becomes "Main" and an unknown name gets a new context with
    /// no containers, which is stored and returned.
    /// </summary>
    private AnnotationManagerContext<Canvas> GetContext(string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
            name = "Main";

        if (!Contexts.ContainsKey(name))
        {

            var context = new AnnotationManagerContext<Canvas>
            {
                Id = name
            };
            return Contexts[name] = context;
        }

        return Contexts[name];
    }

    public void SetScale(float scale, string context = "")
    {
        // NaN marks a context with no initial scale yet, as after ResetZoom, so the first scale
        // set afterwards becomes the reference that GetZoom divides by.
        if (float.IsNaN(GetContext(context).InitialDocumentScale))
        {
            GetContext(context).InitialDocumentScale = scale; //This scale when opening doc the first time.
        }

        GetContext(context).Scale = scale;
        // Skipped while the context is animated; SetContainersAnimationState redraws when
        // animation is turned off.
        RedrawAllIfNeeded(context);
    }

    private void RedrawAllIfNeeded(string context)
    {
        if (GetContext(context).IsAnimated)
        {
            return;
        }

        RedrawAll(context);
    }

    // This needs to be executed all the time the scale changes, otherwise we won't draw the annotations in the correct position/scale
    public void RedrawAll(string context)
    {
        // Only annotations stamped with this context's canvas id are redrawn; the query is lazy
        // and is enumerated once by the loop.
        var layers = Layers.Where(l => IsAnnotationInsideContainer(l.Model, context));
        foreach (var annotation in layers)
        {
            try
            {
                SetAnnotationVisibility(annotation, annotation.Model.IsVisible);
                // Draw schedules its work, so the redraws finish after this method returns.
                Draw(annotation.Model.Id, annotation.Model.AnnotationManagerContextId, annotation.Model.HasAccessoryBehavior);
            }
            catch (Exception ex)
            {
                ex.LogException($"AnnotationManager.RedrawAll: failed for {annotation?.Model?.Id} ({annotation?.Model?.AnnotationType})");
            }
        }
    }

    public float GetScale(string context = "")
    {
        return GetContext(context).Scale;
    }

    /// <summary>
    /// Adds an arrow's text accessory to the main canvas when it is missing; when it is already
    /// there, empty text removes it and drops the reference, and other text only invalidates its
    /// measure.
    /// </summary>
    private void DrawTextAnnotationAccessory(AnnotationMetadata annotationData)
    {
        var mainContainer = GetContext(annotationData.Model.AnnotationManagerContextId).MainContainer;

        if (annotationData.TextViewForArrow == null || mainContainer == null)
        {
            return;
        }

        if (mainContainer.Children.Contains(annotationData.TextViewForArrow))
        {
            if (string.IsNullOrWhiteSpace(annotationData.Model.Text))
            {
                mainContainer.Children.Remove(annotationData.TextViewForArrow);
                annotationData.TextViewForArrow = null;
                return;
            }

            annotationData.TextViewForArrow.InvalidateMeasure();
        }
        else
        {
            mainContainer.Children.Add(annotationData.TextViewForArrow);
        }
    }

    /// <summary>
    /// Views are matched by Name, so an annotation already on the canvas only gets its measure
    /// invalidated instead of being added twice.
    /// </summary>
    private void DrawOnMainContainer(AnnotationMetadata annotationData)
    {
        var mainContainer = GetContext(annotationData.Model.AnnotationManagerContextId).MainContainer;

        if (mainContainer == null)
        {
            return;
        }

        var existingAnnotation = mainContainer.Children.OfType<FrameworkElement>()
            .FirstOrDefault(p => p.Name == annotationData.View.Name);

        // Hit testing follows the model's visibility so hidden annotations cannot be clicked.
        annotationData.View.IsHitTestVisible = annotationData.Model.IsVisible;
        if (existingAnnotation != null)
        {
            annotationData.View.InvalidateMeasure();
            return;
        }

        var canvasId = mainContainer.GetValue(CanvasEx.ContainerIdProperty) as Guid?;

        // The view is added only to the canvas it was created for; a canvas without a container id
        // gives null, which never equals a Guid.
        if (canvasId == annotationData.CanvasId)
        {
            mainContainer.Children.Add(annotationData.View);
        }
    }

    /// <summary>
    /// Creates, updates or removes the selection decorator of one annotation on its context's
    /// edition canvas according to IsEditing.
    /// </summary>
    private void DrawOnEditingCanvas(AnnotationMetadata annotationData)
    {
        var editionCanvas = GetContext(annotationData.Model.AnnotationManagerContextId).EditionContainer;
        if (editionCanvas == null)
        {
            return;
        }

        var selectionDecorator = editionCanvas.Children.OfType<AnnotationSelectionDecorator>()
            .FirstOrDefault(d => d.Name == $"_{annotationData.Model.Id:N}");

        if (!annotationData.IsEditing && selectionDecorator != null && editionCanvas.Children.Contains(selectionDecorator))
        {
            // The context menu is closed only when no annotation remains selected in
            // AnnotationService.
            if (selectionDecorator.ContextMenu != null && AnnotationService.SelectedAnnotations.Count() == 0)
            {
                selectionDecorator.ContextMenu.IsOpen = false;
            }
            editionCanvas.Children.Remove(selectionDecorator);

            // Clearing the bounding boxes on the model goes along with dropping the decorator that
            // shows them.
            annotationData.Model.RotationBoundingBox = null;
            annotationData.Model.MoveBoundingBox = null;

            return;
        }

        var isText = annotationData.Model.AnnotationType == AnnotationType.Text ||
                     annotationData.Model.AnnotationType == AnnotationType.BoundingBoxText;

        // No decorator is shown while a popup is open, or for a new non-text annotation in the
        // "Main" context.
        if (!annotationData.IsEditing ||
            annotationData.Model.IsPopupShown ||
            (annotationData.Model.State == AnnotationState.New && annotationData.Model.AnnotationManagerContextId == "Main" && !isText))
        {
            return;
        }

        var context = annotationData.Model.AnnotationManagerContextId;
        // Handles keep a fixed on-screen size by dividing by the scale; at scale 0.5 the size is
        // (10 / 0.5) * 2 = 40 canvas units.
        var handleSize = (10 / GetScale(context)) * 2;

        // RectangleHighLight uses the view's measured bounds, which DrawAnnotation refreshes with
        // Measure just before calling here; other types use the model's render bounding box.
        var annotationBoundingBox =
            annotationData.Model.AnnotationType == AnnotationType.RectangleHighLight
                ? annotationData.View.GetBoundsDesired()
                : annotationData.Model.RenderBoundingBox.ToWindowsRect();

        if (annotationData.Model.AnnotationType == AnnotationType.Rectangle)
        {
            // With InitialScale 1.5 the padding is 50, and Inflate(25, 25) grows the box by 25 on
            // each side, 50 in width and height.
            var padding = 75 / annotationData.Model.InitialScale;
            annotationBoundingBox.Inflate(padding / 2, padding / 2);
        }

        // Turns the box's top-left into the decorator position, adjusted for the annotation's
        // stroke thickness.
        AnnotationHelpers.ApplyAnnotationThicknessOffset(annotationData.View, annotationData.Model,
            annotationBoundingBox.TopLeft, out var left, out var top);

        if (selectionDecorator == null)
        {
            selectionDecorator = CreateSelectionDecorator(annotationData, editionCanvas);
        }

        selectionDecorator.Width = annotationBoundingBox.Width;
        selectionDecorator.Height = annotationBoundingBox.Height;
        selectionDecorator.Scale = GetScale(context);
        selectionDecorator.ForceHideResizeHandle = AnnotationService.Multiselect;
        selectionDecorator.ResizeHandleSize = handleSize;

        // The animation flag is read from the current context; while animated only the handles are
        // refreshed and the menu is closed instead of resetting the whole view.
        if (!GetContext(_currentContext).IsAnimated)
        {
            selectionDecorator.ResetView();
        }
        else
        {
            if (selectionDecorator.ContextMenu != null)
            {
                selectionDecorator.ContextMenu.IsOpen = false;
            }
            selectionDecorator.RefreshHandles();
        }

        Canvas.SetTop(selectionDecorator, top);
        Canvas.SetLeft(selectionDecorator, left);
        selectionDecorator.InvalidateMeasure();
    }

    /// <summary>
    /// The name lets RemoveSelectionDecorator and DrawOnEditingCanvas find the decorator again, and
    /// binding its Visibility to the view's keeps it hidden whenever the annotation is hidden.
    /// </summary>
    private static AnnotationSelectionDecorator CreateSelectionDecorator(AnnotationMetadata annotationData, Canvas editionCanvas)
    {
        var selectionDecorator = new AnnotationSelectionDecorator()
        {
            Name = $"_{annotationData.Model.Id:N}",
            DataContext = annotationData.Model as AnnotationViewModel,
        };

        var binding = new Binding()
        {
            Source = annotationData.View,
            Path = new PropertyPath(nameof(UIElement.Visibility))
        };

        selectionDecorator.SetBinding(UIElement.VisibilityProperty, binding);

        editionCanvas.Children.Add(selectionDecorator);
        return selectionDecorator;
    }

    private void DrawAnnotation(AnnotationMetadata annotation)
    {
        DrawOnMainContainer(annotation);

        var mainContainer = GetContext(annotation.Model.AnnotationManagerContextId).MainContainer;
        if (annotation.IsEditing && mainContainer != null)
        {
            // Measuring against the canvas size refreshes the view's desired size before
            // DrawOnEditingCanvas reads its bounds.
            annotation.View.Measure(mainContainer.RenderSize);
        }

        DrawOnEditingCanvas(annotation);
        DrawTextAnnotationAccessory(annotation);
    }

    /// <summary>
    /// Resets the reference scale to NaN, so GetZoom returns NaN until the next SetScale stores a
    /// new reference.
    /// </summary>
    public void ResetZoom(string context = "")
    {
        context = context != string.Empty ? context : _currentContext;
        GetContext(context).InitialDocumentScale = float.NaN;
    }

    public float GetZoom(string context = "")
    {
        context = context != string.Empty ? context : _currentContext;
        // Zoom is the current scale relative to the first one set; an initial scale 0.5 and a
        // current scale 1.0 give a zoom of 2.
        return GetScale(context) / GetContext(context).InitialDocumentScale;
    }

    public void Draw(Guid id, string context, bool updatePath = false)
    {
        Draw(new[] { id }, context, updatePath);
    }

    /// <summary>
    /// Ids not present in Layers are skipped; when none are found only a trace is logged.
    /// </summary>
    public void Draw(IEnumerable<Guid> ids, string context, bool updatePath = false)
    {
        var annotationDatas = FindAnnotations(ids);

        if (annotationDatas.None())
        {
            _logger.Trace($"Attempted to draw annotations {ids} but those annotations are not yet available.");
            return;
        }

        MainThreadGuard.RunAsync(Dispatcher, _logger, () =>
        {
            var scale = GetScale(context);
            foreach (var annotationData in annotationDatas)
            {
                try
                {
                    // The model's local render matrix is reapplied on every draw.
                    annotationData.View.RenderTransform = annotationData.Model.LocalRenderMatrix.ToTransform();
                    var path = annotationData.View as System.Windows.Shapes.Path;

                    // The chain tests Count first, then a construction line shown as a TextBlock,
                    // then the remaining area-deduction and construction-line views, then any
                    // other Path, so a construction line with a TextBlock view never reaches the
                    // geometry branch.
                    if (annotationData.Model.AnnotationType == AnnotationType.Count)
                    {
                        if (path != null)
                        {
                            AnnotationHelpers.UpdateCountElement(path, annotationData.Model);
                        }
                    }
                    else if ((int)annotationData.Model.AnnotationType == ConstructionLineType
                             && annotationData.View is TextBlock tb)
                    {
                        var cl = annotationData.Model as SmartPathAnnotationViewModel;
                        AnnotationHelpers.UpdateEstimateCount(
                            tb,
                            cl,
                            cl.SmartPathGeometry,
                            scale
                        );
                    }
                    else if ((int)annotationData.Model.AnnotationType == AreaDeductionType
                             || (int)annotationData.Model.AnnotationType == ConstructionLineType)
                    {
                        var spModel = annotationData.Model as SmartPathAnnotationViewModel;
                        // A smart path with geometry is updated as a geometry path, one shown on a
                        // Canvas through the canvas updater, and any other as an annotation path.
                        if (spModel.SmartPathGeometry != null)
                        {
                            if (path != null)
                            {
                                AnnotationHelpers.UpdateGeometryPath(path, this, spModel,
                                    spModel.SmartPathGeometry, updatePath, scale);
                            }
                        }
                        else if (annotationData.View is Canvas counterShape)
                        {
                            AnnotationHelpers.UpdateSmartPath3Canvas(counterShape, spModel, scale);
                        }
                        else if (path != null)
                        {
                            AnnotationHelpers.UpdateAnnotationPath(path, this, spModel,
                                spModel.SmartPathAnnotation, updatePath, scale);
                        }
                    }
                    else if (path != null)
                    {
                        AnnotationHelpers.UpdatePath(path, this, annotationData.Model, updatePath, scale);
                    }

                    // Any Grid view gets its text refreshed; the type checks below add extra
                    // updates for hyperlinks, issues, workflow pins, stamps and photos drawn as
                    // grids.
                    if (annotationData.View is Grid grid)
                    {
                        AnnotationHelpers.UpdateText(grid, annotationData.Model);
                    }

                    var hyperLinkGrid = annotationData.View as Grid;
                    if (annotationData.Model.AnnotationType == AnnotationType.Hyperlink && hyperLinkGrid != null)
                    {
                        AnnotationHelpers.UpdateHyperlink(hyperLinkGrid, annotationData.Model, scale);
                    }

                    if (annotationData.Model.AnnotationType == AnnotationType.Issue && hyperLinkGrid != null)
                    {
                        AnnotationHelpers.UpdateIssue(hyperLinkGrid, annotationData.Model, scale);
                    }

                    if (annotationData.Model.AnnotationType == AnnotationType.WorkflowPin && hyperLinkGrid != null)
                    {
                        AnnotationHelpers.UpdateWorkflowPin(hyperLinkGrid, annotationData.Model, scale);
                    }

                    if (annotationData.Model.AnnotationType == AnnotationType.Stamp && hyperLinkGrid != null)
                    {
                        AnnotationHelpers.UpdateStamp(hyperLinkGrid, annotationData.Model);
                    }

                    if (annotationData.Model.AnnotationType == AnnotationType.Photo && hyperLinkGrid != null)
                    {
                        AnnotationHelpers.UpdatePhotos(hyperLinkGrid, annotationData.Model, scale);
                    }

                    // An arrow that gained text gets its accessory created here; DrawAnnotation
                    // then adds it to the canvas through DrawTextAnnotationAccessory.
                    if (annotationData.TextViewForArrow == null &&
                       annotationData.Model.AnnotationType == AnnotationType.Arrow &&
                       !string.IsNullOrEmpty(annotationData.Model.Text))
                    {
                        annotationData.TextViewForArrow = annotationData.Model.ToAnnotationTextAccessory();
                        annotationData.TextViewForArrow.Visibility = annotationData.Model.IsVisible
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }
                    else if (annotationData.TextViewForArrow != null)
                    {
                        // The cast assumes every text accessory is a Grid.
                        AnnotationHelpers.UpdateText((Grid)annotationData.TextViewForArrow, annotationData.Model);
                        annotationData.TextViewForArrow.Visibility = annotationData.Model.IsVisible
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }

                    annotationData.View.Visibility = annotationData.Model.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    annotationData.View.IsHitTestVisible = annotationData.Model.IsVisible;
                    // Visibility is set before DrawAnnotation so the view added to the canvas and
                    // its decorator already reflect the model.
                    DrawAnnotation(annotationData);
                }
                catch (Exception ex)
                {
                    ex.LogException($"AnnotationManager.Draw: failed for {annotationData?.Model?.Id} ({annotationData?.Model?.AnnotationType})");
                }
            }
        }, "AnnotationManager.Draw off-dispatcher for " + context).FireAndForget();
    }

    private AnnotationMetadata FindAnnotation(Guid id)
    {
        // Only the first entry with the id is returned, or null when none matches.
        return Layers.FirstOrDefault(metadata => metadata.Model.Id == id);
    }

    private AnnotationMetadata[] FindAnnotations(IEnumerable<Guid> ids)
    {
        return Layers.Where(metadata => ids.Contains(metadata.Model.Id)).ToArray();
    }

    private void SetMainContainerAnimationState(string context)
    {
        RedrawAllIfNeeded(context);
    }

    public object GetPhysicalAnnotation(Guid id, string context)
    {
        var annotationData = FindAnnotation(id);

        return annotationData?.View;
    }

    /// <summary>
    /// Only stores the flag; SetContainersAnimationState pairs it with the redraw.
    /// </summary>
    public void SetEditionContainerAnimationState(bool isAnimated, string context)
    {
        GetContext(context).IsAnimated = isAnimated;
    }

    public void SetContainersAnimationState(bool isAnimated, string context = "")
    {
        context = context != string.Empty ? context : _currentContext;

        // No-op when the state does not change; otherwise the redraw after it runs only when
        // animation is turned off, because RedrawAllIfNeeded sees the new flag.
        if (isAnimated == GetContext(context).IsAnimated)
        {
            return;
        }

        SetEditionContainerAnimationState(isAnimated, context);
        SetMainContainerAnimationState(context);
    }

    /// <summary>
    /// Returns a rect in the coordinates of the main window's "Container" grid: the annotation's
    /// corners for most types, or a zero-size rect at the first point for arrows; null when the
    /// annotation or its canvas is missing.
    /// </summary>
    public object? GetAccessoryPositionRect(AnnotationViewModel annotation)
    {
        var annotationData = FindAnnotation(annotation.Id);
        var mainContainer = GetContext(annotationData?.Model?.AnnotationManagerContextId).MainContainer;
        if (annotationData == null || mainContainer == null)
        {
            return null;
        }

        var mainAppWindow = Application.Current.MainWindow;
        var container = mainAppWindow.FindChildControl<Grid>("Container");

        if (annotationData.Model.AnnotationType != AnnotationType.Arrow)
        {
            var topLeft = annotationData.Model.TopLeftPoint.ToWindowsPoint();
            var bottomRight = annotationData.Model.BottomRightPoint.ToWindowsPoint();
            var topLeftNormalized = mainContainer.TranslatePoint(topLeft, container);
            var bottomRightNormalized = mainContainer.TranslatePoint(bottomRight, container);

            return new Rect(topLeftNormalized, bottomRightNormalized);
        }

        var anchorPoint = annotationData.Model.GetFirstPoint().ToWindowsPoint();
        var anchorPointNormalized = mainContainer.TranslatePoint(anchorPoint, container);
        var size = new Size(0, 0);

        return new Rect(anchorPointNormalized, size);
    }

    /// <summary>
    /// Builds a fresh path from the model at its own scale and stores its rendered area, times 4,
    /// in the model's measure; the work runs on the UI thread, synchronously through
    /// Dispatcher.Invoke when called from elsewhere.
    /// </summary>
    public void CountPixelsForArea(CancellationToken ct, Guid id, string context)
    {
        var item = FindAnnotation(id);
        var mainContainer = GetContext(item?.Model?.AnnotationManagerContextId).MainContainer;

        if (item == null || mainContainer == null)
        {
            return;
        }

        Action countPixels = () =>
        {
            var path = AnnotationHelpers.GeneratePath(item.Model, item.Model.Scale);

            // Measuring with unbounded space and arranging at the desired size gives the path a
            // rendered geometry to take the area from.
            path.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var renderLocation = new Rect(new Point(), new Size(path.DesiredSize.Width, path.DesiredSize.Height));
            path.Arrange(renderLocation);

            if (path is System.Windows.Shapes.Path p)
            {
                item.Model.Measure.AreaInPixels = (decimal)p.RenderedGeometry.GetArea() * 4;
            }
        };

        if (Thread.CurrentThread.IsUIThread())
            countPixels();
        else
            mainContainer.Dispatcher.Invoke(countPixels);
    }

    /// <summary>
    /// Hidden keeps each sub-element's layout slot, unlike the Collapsed used for annotation views.
    /// </summary>
    private void ToggleSubElementsVisibility(Guid id, bool isVisible)
    {
        foreach (var key in _annotationSubElements.Keys.Where(k => k.ToLower()
                                                                    .StartsWith($"_subelements_{id:N}")))
        {
            var badges = _annotationSubElements[key];

            if (badges == null)
            {
                continue;
            }

            foreach (var ui in badges.OfType<FrameworkElement>())
            {
                ui.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }

    /// <summary>
    /// Compares the context canvas's container id with the id the annotation was stamped with in
    /// Add; a missing canvas gives null, which matches no annotation.
    /// </summary>
    private bool IsAnnotationInsideContainer(AnnotationMetadata annotation, string context)
    {
        var canvasId = GetContext(context).MainContainer?.GetValue(CanvasEx.ContainerIdProperty) as Guid?;
        return canvasId == annotation.CanvasId;
    }

    /// <summary>
    /// Matches by model reference, so a different view model instance with the same id does not
    /// count.
    /// </summary>
    public bool IsAnnotationInsideContainer(AnnotationViewModel annotation, string context)
    {
        var id = GetContext(context).MainContainer?.GetValue(CanvasEx.ContainerIdProperty) as Guid?;
        return Layers.Where(meta => meta.CanvasId == id)
                     .Any(meta => meta.Model == annotation);
    }

    /// <summary>
    /// The underscore and hyphen-free "N" id form a valid WPF element name as long as groupName is
    /// one too; the same key names the elements and indexes the dictionary.
    /// </summary>
    public static string GetSubElementsKey(Guid id, string groupName) => $"_subelements_{id:N}{groupName}";

    /// <summary>
    /// Replaces any group stored under the same key and names each element with the key, but does
    /// not add the elements to the canvas; DrawAnnotationSubElements does that.
    /// </summary>
    public void SetAnnotationSubElements(Guid id, string groupName, object[] subElements)
    {
        var annotationData = FindAnnotation(id);
        var mainContainer = GetContext(annotationData?.Model?.AnnotationManagerContextId).MainContainer;

        if (annotationData == null || mainContainer == null)
        {
            return;
        }

        var subElementsKey = GetSubElementsKey(id, groupName);

        foreach (var element in subElements.OfType<FrameworkElement>())
        {
            element.Name = subElementsKey;
        }

        _annotationSubElements[subElementsKey] = subElements;
    }

    public void DrawAnnotationSubElements(Guid id, string groupName, bool isVisible)
    {
        var subElementsKey = GetSubElementsKey(id, groupName);
        // The indexer throws when SetAnnotationSubElements was never called for this id and group.
        var subElements = _annotationSubElements[subElementsKey];
        var annotationData = FindAnnotation(id);
        var mainContainer = GetContext(annotationData?.Model?.AnnotationManagerContextId).MainContainer;

        if (mainContainer == null)
        {
            return;
        }

        MainThreadGuard.RunAsync(Dispatcher, _logger, () =>
        {
            // Removes every child still carrying the key name, one per pass, so earlier copies of
            // the group are gone before the group is added again.
            while (true)
            {
                var element = mainContainer.FindChildControl<FrameworkElement>(subElementsKey);
                if (element == null)
                {
                    break;
                }

                mainContainer.Children.Remove(element);
            }

            if (subElements?.Any() == true)
            {
                foreach (var subElement in subElements)
                {
                    // Each element is assumed to be a FrameworkElement; Hidden keeps its layout
                    // slot when not visible.
                    mainContainer.Children.Add(subElement as FrameworkElement);
                    ((FrameworkElement)subElement).Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }, $"AnnotationManager.DrawAnnotationSubElements off-dispatcher for {id}").FireAndForget();
    }

    /// <summary>
    /// Needs the context's canvas to sit inside a DocumentViewer named "TileLayer" and an
    /// AnnotationLayer, with a ScrollViewer around the viewer; for an 800 by 600 viewport the point
    /// (400, 300) is mapped into annotation layer coordinates.
    /// </summary>
    public AnnotationPoint GetCenterOfDocumentViewer(string context = "Main")
    {
        var container = GetContext(context).MainContainer;
        var documentViewer = container.FindParentControl<DocumentViewer>("TileLayer");
        var annotationLayer = container.FindParentControl<AnnotationLayer>("PART_AnnotationLayer");
        var scrollViewer = documentViewer.FindParentControl<ScrollViewer>();

        var scrollViewerCenter =
            new System.Windows.Point(scrollViewer.ActualWidth / 2, scrollViewer.ActualHeight / 2);
        return scrollViewer.TranslatePoint(scrollViewerCenter, annotationLayer).ToAnnotationPoint();
    }

    /// <summary>
    /// Per-annotation entry in Layers; the removal paths null View, Model and TextViewForArrow once
    /// the entry leaves the list.
    /// </summary>
    class AnnotationMetadata
    {
        public bool IsEditing { get; set; }
        public Guid LayerId { get; set; }
        public Guid CanvasId { get; set; }
        public FrameworkElement View { get; set; }
        public FrameworkElement? TextViewForArrow { get; set; }
        public AnnotationViewModel Model { get; set; }
    }
}
