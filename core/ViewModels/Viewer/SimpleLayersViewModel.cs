/*
 * Keeps the markups of a simple viewer in memory and turns touches into drawing, selecting,
 * moving, copying, pasting and deleting them. A press goes to HandleHitTest, which either starts a
 * new markup with the chosen tool or begins editing the selected one. HandleTouchMoved then grows
 * or edits that markup, and HandleTouchEnded finishes it. Every change to the list is mirrored to
 * the platform annotation manager, keyed by each markup's context id. The manager is resolved from
 * the IoC container on each use, and every call to it is skipped when none is registered.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Markups drawn over a photo or a compared sheet in a simple viewer: kept in memory with the
    /// image they mark up, drawn on the simple viewer's own canvases.
    /// </summary>
    public class SimpleLayersViewModel : MvxNotifyPropertyChanged
    {
        private readonly AnnotationService _service;
        private AnnotationType _selectedAnnotationType;
        private AnnotationViewModel _selectedAnnotation;
        /// <summary>
        /// The markup created by the current press. It is null at any other time, which is how
        /// HandleTouchMoved tells drawing apart from editing the selection.
        /// </summary>
        private AnnotationViewModel _drawing;
        /// <summary>
        /// Where the current press began. Shapes are stretched from this corner to the finger.
        /// </summary>
        private Point _start;
        private Color _color = Color.Red;

        public SimpleLayersViewModel(AnnotationService service)
        {
            _service = service;
            CopyCommand = new MvxCommand(CopySelected);
            DeleteCommand = new MvxCommand(DeleteSelected);
        }

        public ObservableList<AnnotationViewModel> Annotations { get; } = new();

        /// <summary>
        /// The palette the sidebar offers for new markups.
        /// </summary>
        public IEnumerable<Color> Colors => Color.Palette.Select(p => p.Color);

        public MvxCommand CopyCommand { get; }

        public MvxCommand DeleteCommand { get; }

        public bool IsInScrollMode { get; set; }

        public AnnotationType SelectedAnnotationType
        {
            get => _selectedAnnotationType;
            set
            {
                SetProperty(ref _selectedAnnotationType, value);
                // SelectedAnnotationState has no setter of its own, so its change is announced
                // here.
                RaisePropertyChanged(nameof(SelectedAnnotationState));
            }
        }

        /// <summary>
        /// Reduces the tool to three states: None and Text map to themselves, and every other type
        /// counts as Selected.
        /// </summary>
        public AnnotationToolState SelectedAnnotationState => SelectedAnnotationType switch
        {
            AnnotationType.None => AnnotationToolState.None,
            AnnotationType.Text => AnnotationToolState.Text,
            _ => AnnotationToolState.Selected
        };

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        public AnnotationViewModel SelectedAnnotation
        {
            get => _selectedAnnotation;
            set
            {
                // The old selection is unfocused and unselected in the manager before it is
                // replaced. Assigning the same markup again leaves it untouched.
                if (_selectedAnnotation != null && _selectedAnnotation != value)
                    Unselect(_selectedAnnotation);
                SetProperty(ref _selectedAnnotation, value);
            }
        }

        public Annotation CopiedAnnotation { get; private set; }

        /// <summary>
        /// Yields null instead of throwing when no manager is registered.
        /// </summary>
        private static IAnnotationManager Manager =>
            Mvx.IoCProvider?.CanResolve<IAnnotationManager>() == true ? Mvx.IoCProvider.Resolve<IAnnotationManager>() : null;

        /// <summary>
        /// Converts the touch margin into canvas units: a margin of 20 at scale 2 gives 10. A
        /// missing manager or a scale of zero or less uses 1, leaving the margin as is.
        /// </summary>
        private static double Tolerance(string contextId) =>
            AnnotationViewModel.TouchMargin / (Manager?.GetScale(contextId ?? "") is > 0 and var scale ? scale : 1);

        /// <summary>
        /// A press: starts drawing with the chosen tool, or moving or resizing the selected markup.
        /// </summary>
        public TouchLayerResult HandleHitTest(Point point, string contextId)
        {
            // This is set on every press, whether or not anything is hit.
            _service.CurrentSimpleLayersViewModel = this;
            if (SelectedAnnotationType != AnnotationType.None)
            {
                _start = point;
                // The new markup starts as one stroke holding only the press point, with thickness
                // 4 and font size 40. It enters the list and the manager at once.
                _drawing = Add(new Annotation
                {
                    Id = Guid.NewGuid(), Type = SelectedAnnotationType, Color = Color.ToHex(), Thickness = 4, FontSize = 40,
                    Strokes = { new Stroke(new[] { point }) }
                }, contextId);
                // Box shapes get a zero-size box at the press point. Text gets a box running from
                // the press to a point offset by 300 and 80. Pencil strokes and point shapes keep
                // only their stroke.
                if (!_drawing.HasPencilBehavior && !_drawing.IsPointShape)
                    _drawing.SetCorners(point, SelectedAnnotationType == AnnotationType.Text ? point.Offset(300, 80) : point);
                return Result(_drawing);
            }

            // With no tool chosen, a press on a handle or inside the selected markup starts
            // editing it. Any other press returns TouchLayerResult.None.
            if (SelectedAnnotation is { } selected && (selected.HitHandle(point, Tolerance(contextId)) >= 0 || selected.HitTest(point, Tolerance(contextId))))
            {
                selected.BeginEdit(point, Tolerance(contextId));
                return Result(selected);
            }

            return TouchLayerResult.None;
        }

        public void HandleTouchMoved(Point point)
        {
            if (_drawing != null)
            {
                // A pencil grows by replacing its first stroke with one that has the new point
                // appended. Other shapes are stretched from _start, and text keeps its initial
                // box.
                if (_drawing.HasPencilBehavior)
                    _drawing.Model.Strokes[0] = new Stroke(_drawing.Model.Strokes[0].Points.Append(point));
                else if (_drawing.AnnotationType != AnnotationType.Text)
                    _drawing.SetCorners(_start, point);
                Draw(_drawing);
            }
            else if (SelectedAnnotation is { IsMoving: true } or { IsResizing: true } or { IsRotating: true })
            {
                // Only edits begun in HandleHitTest (move, resize or rotate) follow the finger.
                SelectedAnnotation.ContinueEdit(point);
                Draw(SelectedAnnotation);
            }
        }

        public void HandleTouchEnded(Point point, string contextId)
        {
            // The end point is applied as a final move before the drawing is released.
            HandleTouchMoved(point);
            if (_drawing is { } drawn)
            {
                _drawing = null;
                // A new text markup opens the text accessory. Its position is the manager's rect,
                // or null when no manager is registered.
                if (drawn.AnnotationType == AnnotationType.Text)
                    _service.ShowTextAccessory(drawn, Manager?.GetAccessoryPositionRect(drawn));
            }

            // This runs even when the press created a new markup rather than editing the
            // selection.
            SelectedAnnotation?.EndEdit();
        }

        /// <summary>
        /// The markups under a tap, the topmost picked; a tap on nothing lets the selection go.
        /// </summary>
        public TouchLayerResult HandleSingleTap(Point point, string contextId)
        {
            // Reverse puts the last-added markup first. ModifiedAnnotations therefore gets only
            // that one, while TouchedAnnotations lists every hit. A tap on nothing clears the
            // selection; a tap on a markup does not set it here.
            var touched = Annotations.Where(a => a.HitTest(point, Tolerance(contextId))).Reverse().ToArray();
            if (touched.Length == 0)
                SelectedAnnotation = null;
            return new TouchLayerResult { TouchedAnnotations = touched, ModifiedAnnotations = touched.Take(1).ToArray() };
        }

        public void CopySelected()
        {
            if (SelectedAnnotation != null)
                CopiedAnnotation = SelectedAnnotation.Model.Copy();
        }

        public void DeleteSelected()
        {
            if (SelectedAnnotation is not { } selected)
                return;
            // Clearing the selection first makes the setter unselect the markup in the manager
            // before it is removed.
            SelectedAnnotation = null;
            Annotations.Remove(selected);
            Manager?.Remove(new[] { selected }, Guid.Empty);
        }

        /// <summary>
        /// Pastes the copied markup centred on the point.
        /// </summary>
        public void PasteAnnotation(Point point, string contextId)
        {
            if (CopiedAnnotation == null)
                return;
            // CopiedAnnotation is never cleared, so repeated pastes work, and each one gets a
            // fresh id.
            var copy = CopiedAnnotation.Copy();
            // Example: points spanning 0 to 100 by 0 to 50 have their centre at (50,25), so
            // pasting at (200,200) shifts every stroke by (150,175). When Around gives null, the
            // centre is the paste point and nothing moves.
            var center = Rectangle.Around(copy.Strokes.SelectMany(s => s.Points))?.Center() ?? point;
            copy.Id = Guid.NewGuid();
            copy.Strokes = copy.Strokes.Select(s => s.Copy(point.X - center.X, point.Y - center.Y)).ToList();
            // Without a context id, the first markup's context is used, or null when the list is
            // empty.
            Add(copy, contextId ?? Annotations.FirstOrDefault()?.AnnotationManagerContextId);
        }

        private AnnotationViewModel Add(Annotation model, string contextId)
        {
            var annotation = new AnnotationViewModel(model) { AnnotationService = _service, AnnotationManagerContextId = contextId };
            Annotations.Add(annotation);
            Manager?.Add(new[] { annotation }, Guid.Empty, true);
            return annotation;
        }

        private static void Unselect(AnnotationViewModel annotation)
        {
            annotation.SetState(AnnotationState.Unfocused, false);
            Manager?.UnselectAnnotation(annotation.Id, annotation.AnnotationManagerContextId);
        }

        private static void Draw(AnnotationViewModel annotation) => Manager?.Draw(annotation.Id, annotation.AnnotationManagerContextId, true);

        /// <summary>
        /// The one markup is reported as modified, and GiveBackTouchToView is set to false.
        /// </summary>
        private static TouchLayerResult Result(AnnotationViewModel annotation) =>
            new() { ModifiedAnnotations = new[] { annotation }, GiveBackTouchToView = false };
    }
}
