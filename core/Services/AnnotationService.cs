/*
 * Open loads a page through Fetch, builds view models with CreateViewModel and registers each one
 * with its layer, the Annotations list and the platform manager through AddToPage. Close takes all
 * of that down again. Touches arrive at ReceiveTouch and HandleTouch, which pass each other the
 * states they don't handle, and turn presses, drags and releases into a drawing held in _drawing
 * or an edit held in _editing. Record stores steps the caller has already applied, while Modify
 * and Apply change the view models themselves. All three queue saves through Enqueue, whose chain
 * runs SaveEntity and DeleteEntity one after another. Drawing, pasting and group methods read
 * Document, so Open must have run first.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Entities.SmartPath;
using LannoDor.Client.Extensions;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Editor;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using LannoDor.Core.ViewModels.Workflows.Popovers;
using LannoDor.Database.Entities;
using LannoDor.Database.Repositories;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Point = LannoDor.Client.Entities.Annotations.Point;
using Size = LannoDor.Client.Entities.Annotations.Size;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// The markups of the page open in the viewer: their layers, measure and count groups and
    /// calibration, drawing with the chosen tool, selecting, editing, copying, undo and redo.
    /// Every change is saved to the service (collections "annotations", "annotation-layers",
    /// "measure-groups", "calibrations") and the local store, which answers while the service is
    /// out of reach. The platform draws through IAnnotationManager when one is registered.
    /// </summary>
    public class AnnotationService : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// These names are also path segments, since DeleteEntity builds "api/{collection}/{id}"
        /// from them.
        /// </summary>
        public const string AnnotationsCollection = "annotations";
        public const string LayersCollection = "annotation-layers";
        public const string GroupsCollection = "measure-groups";
        public const string CalibrationsCollection = "calibrations";

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        /// <summary>
        /// Read on each use, so new markups and layers take the account signed in at that moment.
        /// </summary>
        private readonly IAccountService _accountService;
        /// <summary>
        /// Open copies the document's rotation into it, and Prepare copies it onto each markup.
        /// </summary>
        private readonly DocumentOrientationService _orientation;
        /// <summary>
        /// A BehaviorSubject, so a late subscriber gets the current count at once, starting from 0.
        /// </summary>
        private readonly BehaviorSubject<int> _selectedCount = new(0);
        private readonly BehaviorSubject<bool> _multiSelect = new(false);
        /// <summary>
        /// Each entry is one user step, which may hold changes to several markups that are undone
        /// together.
        /// </summary>
        private readonly Stack<Change[]> _undo = new();
        /// <summary>
        /// Any newly recorded user step clears this stack.
        /// </summary>
        private readonly Stack<Change[]> _redo = new();
        /// <summary>
        /// This is the tail of the save chain. Enqueue chains each new save after it and replaces
        /// it.
        /// </summary>
        private Task _pending = Task.CompletedTask;
        private AnnotationType _selectedAnnotationType;
        private bool _isMeasureMode;
        private bool _isCountPaused;
        /// <summary>
        /// The markup last picked by tap. Release of an edit only starts from this markup.
        /// </summary>
        private AnnotationViewModel _focused;
        /// <summary>
        /// The markup being drawn. A line drawn point by point stays here across several presses
        /// until FinishDrawing.
        /// </summary>
        private AnnotationViewModel _drawing;
        /// <summary>
        /// The press point. Box shapes keep it as their fixed corner while the drag moves the other
        /// one.
        /// </summary>
        private Point _drawStart;
        private AnnotationViewModel _editing;
        /// <summary>
        /// A copy taken at the press that starts an edit. It is compared with the markup at release
        /// to decide whether an undo step is needed.
        /// </summary>
        private Annotation _beforeEdit;
        private Calibration _calibration;
        private Color _currentColor = Color.Red;
        private float _currentThickness = 4;
        private LineStyle _currentLineStyle;
        private LayerViewModel _currentLayer;
        private MeasureGroupViewModel _currentMeasureGroup;
        private MeasureGroupViewModel _currentCountGroup;
        private Stamp _currentStamp;
        private EditionMode _mode;

        /// <summary>
        /// Nothing is loaded until Open.
        /// </summary>
        public AnnotationService(ApiClient client, EntityRepository repository, IAccountService accountService, DocumentOrientationService orientation)
        {
            _client = client;
            _repository = repository;
            _accountService = accountService;
            _orientation = orientation;
        }

        /// <summary>
        /// A step of undo: markups before and after (null: not there).
        /// </summary>
        private record Change(Guid Id, Annotation Before, Annotation After);

        /// <summary>
        /// Asks the hyperlink area to show a hyperlink markup's popup (editable or not).
        /// </summary>
        public event EventHandler<(AnnotationViewModel Annotation, bool CanEdit)> HyperlinkPopupRequested;

        /// <summary>
        /// Asks the photo area to show or pick the photos of a photo markup.
        /// </summary>
        public event EventHandler<(AnnotationViewModel Annotation, bool CanEdit)> PhotoPopupRequested;

        #region Page

        public Document Document { get; private set; }

        /// <summary>
        /// Zero-based. The paste methods turn a page's Number into an index by subtracting 1.
        /// </summary>
        public int PageIndex { get; private set; }

        /// <summary>
        /// The page size in page units (pixels of its image).
        /// </summary>
        public Size PageSize { get; private set; } = Size.Empty;

        /// <summary>
        /// Holds every markup on the page: layer markups, takeoffs and pins. Only layer markups are
        /// also listed in their layer's Annotations.
        /// </summary>
        public ObservableList<AnnotationViewModel> Annotations { get; } = new();

        public ObservableList<LayerViewModel> Layers { get; } = new();

        public IEnumerable<LayerViewModel> AllLayers => Layers;

        public ObservableList<MeasureGroupViewModel> MeasureGroups { get; } = new();

        public ObservableList<MeasureGroupViewModel> CountGroups { get; } = new();

        public ObservableList<TakeoffSnapshot> TakeoffSnapshots { get; } = new();

        /// <summary>
        /// Replaced by Open and left as it is by Close.
        /// </summary>
        public List<Stamp> Stamps { get; private set; } = new();

        public Calibration Calibration
        {
            get => _calibration;
            private set => SetProperty(ref _calibration, value);
        }

        /// <summary>
        /// The project's owner edits everyone's markups.
        /// </summary>
        public bool CanEditOtherAnnotations { get; private set; }

        /// <summary>
        /// After Open a public default layer always exists. A private default exists only when an
        /// account is signed in.
        /// </summary>
        public bool CanMakePublicOrPrivate => Layers.Any(l => l.IsPrivateDefault) && Layers.Any(l => l.IsPublicDefault);

        /// <summary>
        /// The simple viewer's markups when one is open (photo markup, comparison).
        /// </summary>
        public SimpleLayersViewModel CurrentSimpleLayersViewModel { get; set; }

        /// <summary>
        /// Resolved on every use. It is null when the platform registered none, which is why every
        /// call goes through ?.
        /// </summary>
        private IAnnotationManager Manager =>
            Mvx.IoCProvider?.CanResolve<IAnnotationManager>() == true ? Mvx.IoCProvider.Resolve<IAnnotationManager>() : null;

        private string AccountId => _accountService.Account?.Id;

        /// <summary>
        /// Falls back to 1 when there is no manager or its scale is not positive.
        /// </summary>
        private float CurrentScale => Manager?.GetScale() is > 0 and var scale ? scale : 1;

        /// <summary>
        /// Keeps the touch margin constant on screen. A margin of 20 at scale 2 gives 10 page
        /// units.
        /// </summary>
        private double Tolerance => AnnotationViewModel.TouchMargin / CurrentScale;

        /// <summary>
        /// Loads the page's layers, groups, calibration, markups and takeoffs; the page size scales
        /// takeoff geometry (the document's size by default).
        /// </summary>
        public async Task Open(Document document, int pageIndex, Size pageSize = null)
        {
            // Clears the previous page first, so nothing of it mixes with the new one.
            Close();
            Document = document;
            PageIndex = pageIndex;
            PageSize = pageSize ?? new Size(document.Width, document.Height);
            _orientation.CurrentRotation = document.Rotation;
            var accountId = AccountId;
            // False when signed out or when the project isn't in the local store.
            CanEditOtherAnnotations = accountId != null && _repository.Get<Project>(document.ProjectId)?.AccountId == accountId;

            var layers = await Fetch<Layer>(LayersCollection, l => l.ProjectId == document.ProjectId, l => l.Id, ("projectId", document.ProjectId));
            // Keeps public layers, the account's own layers, and layers shared with the account.
            layers = layers.Where(l => l.Permission is LayerPermission.PublicRead or LayerPermission.PublicWrite || l.OwnerId == accountId
                || l.Permission == LayerPermission.Shared && l.SharedWith.Contains(accountId)).ToList();
            // Each signed-in account gets its own private default layer, saved on first open.
            if (accountId != null && !layers.Any(l => l.IsDefault && l.Permission == LayerPermission.Private && l.OwnerId == accountId))
                layers.Add(await SaveEntity(LayersCollection, NewLayer(Strings.annotation_layer_private_default, LayerPermission.Private, true)));
            // A public default is created when none exists. So Layers is never empty after Open,
            // and the calls to Layers.First() can't fail.
            if (!layers.Any(l => l.IsDefault && l.Permission != LayerPermission.Private))
                layers.Add(await SaveEntity(LayersCollection, NewLayer(Strings.annotation_layer_public_default, LayerPermission.PublicWrite, true)));
            // Default layers come first, then the rest by name.
            foreach (var layer in layers.OrderByDescending(l => l.IsDefault).ThenBy(l => l.Name))
                AddLayerViewModel(layer);
            CurrentLayer = Layers.FirstOrDefault(l => l.IsPrivateDefault) ?? Layers.First();

            var groups = await Fetch<MeasureGroup>(GroupsCollection, g => g.DocumentId == document.Id, g => g.Id, ("documentId", document.Id));
            // Makes sure both a default measure group (red) and a default count group (blue) exist
            // for the document.
            foreach (var isCount in new[] { false, true })
            {
                if (!groups.Any(g => g.IsDefault && g.IsCountGroup == isCount))
                    groups.Add(await SaveEntity(GroupsCollection, new MeasureGroup
                    {
                        Id = Guid.NewGuid(), DocumentId = document.Id, IsDefault = true, IsCountGroup = isCount,
                        Name = isCount ? Strings.count_group_default : Strings.measure_group_default, Color = (isCount ? Color.Blue : Color.Red).ToHex()
                    }));
            }

            foreach (var group in groups.OrderByDescending(g => g.IsDefault).ThenBy(g => g.Name))
                (group.IsCountGroup ? CountGroups : MeasureGroups).Add(new MeasureGroupViewModel(group));
            // The loop above guarantees a default in each list, so First() finds one.
            CurrentMeasureGroup = MeasureGroups.First(g => g.IsDefault);
            CurrentCountGroup = CountGroups.First(g => g.IsDefault);

            // Calibrations are fetched for the whole document, and the one for this page is
            // picked. It is null when the page has none.
            Calibration = (await Fetch<Calibration>(CalibrationsCollection, c => c.DocumentId == document.Id, c => c.Id, ("documentId", document.Id)))
                .FirstOrDefault(c => c.PageIndex == pageIndex);
            Stamps = await Fetch<Stamp>("stamps", s => s.ProjectId == document.ProjectId, s => s.Id, ("projectId", document.ProjectId));

            var annotations = await Fetch<Annotation>(AnnotationsCollection, a => a.DocumentId == document.Id && a.PageIndex == pageIndex, a => a.Id,
                ("documentId", document.Id), ("pageIndex", pageIndex));
            // Oldest first, so recently changed markups are added last and end up on top. A tap
            // picks them first, because HandleTouch reverses the list.
            foreach (var annotation in annotations.OrderBy(a => a.UpdatedAt))
            {
                // Markups whose layer was filtered out above, because the account can't see it,
                // are not shown.
                if (FindLayer(annotation.LayerId) != null)
                    AddToPage(CreateViewModel(annotation));
            }

            await OpenTakeoffs(document, pageIndex);
            // Fills in the group counts and totals for the markups just added.
            RefreshGroups();
        }

        /// <summary>
        /// Forgets the open page: markups, history, clipboard aside, and the chosen tool.
        /// </summary>
        public void Close()
        {
            // Unselects before the lists are emptied, so the manager gets the matching unselect
            // calls.
            ClearSelection();
            // The manager is reset only when there was something drawn.
            if (Annotations.Count > 0)
                Manager?.Reset("Main");
            _drawing = _editing = null;
            SelectedAnnotationType = AnnotationType.None;
            // Detaches the handlers added in AddLayerViewModel before the layers are dropped.
            foreach (var layer in Layers)
                layer.PropertyChanged -= OnLayerChanged;
            Annotations.Clear();
            Layers.Clear();
            MeasureGroups.Clear();
            CountGroups.Clear();
            TakeoffSnapshots.Clear();
            _undo.Clear();
            _redo.Clear();
            Calibration = null;
            Document = null;
            Mode = EditionMode.Normal;
        }

        /// <summary>
        /// Completes when every change made so far has reached the service.
        /// </summary>
        public Task WhenSaved() => _pending;

        private async Task OpenTakeoffs(Document document, int pageIndex)
        {
            // All of the document's takeoff snapshots are listed, not only those of this page.
            var snapshots = await Fetch<TakeoffSnapshot>("takeoff-snapshots", s => s.DocumentId == document.Id, s => s.Id, ("documentId", document.Id));
            foreach (var snapshot in snapshots)
                TakeoffSnapshots.Add(snapshot);
            // The snapshot name a takeoff is shown under, or null when no snapshot has its id.
            string LayerName(Guid? id) => snapshots.FirstOrDefault(s => s.Id == id)?.Name;
            var markups = await Fetch<SmartPathAnnotation>("smartpath-annotations", a => a.DocumentId == document.Id && a.PageIndex == pageIndex, a => a.Id,
                ("documentId", document.Id), ("pageIndex", pageIndex));
            var geometries = await Fetch<SmartPathGeometry>("smartpath-geometries", g => g.DocumentId == document.Id && g.PageIndex == pageIndex, g => g.Id,
                ("documentId", document.Id), ("pageIndex", pageIndex));
            foreach (var markup in markups)
                AddTakeoff(new SmartPathAnnotationViewModel(markup, PageSize, LayerName(markup.TakeoffSnapshotId)));
            foreach (var geometry in geometries)
                AddTakeoff(new SmartPathAnnotationViewModel(geometry, PageSize, LayerName(geometry.TakeoffSnapshotId)));
        }

        private void AddTakeoff(SmartPathAnnotationViewModel takeoff)
        {
            // Takeoffs that can't be drawn are left out of Annotations altogether.
            if (!takeoff.CanBeDrawn)
                return;
            Prepare(takeoff);
            Annotations.Add(takeoff);
            // Takeoffs go under their snapshot id, or Guid.Empty, and are never added to a
            // LayerViewModel.
            Manager?.Add(new AnnotationViewModel[] { takeoff }, takeoff.TakeoffSnapshotId ?? Guid.Empty, true);
        }

        /// <summary>
        /// Shows or hides the markups of a takeoff layer.
        /// </summary>
        public void SetTakeoffVisibility(Guid snapshotId, bool isVisible)
        {
            // Only changes the flag on the markups; the manager then redraws that snapshot's
            // layer.
            foreach (var takeoff in Annotations.OfType<SmartPathAnnotationViewModel>().Where(t => t.TakeoffSnapshotId == snapshotId))
                takeoff.IsHiddenByFilter = !isVisible;
            Manager?.UpdateAnnotationsVisibilityForSmartPathLayer(snapshotId);
        }

        /// <summary>
        /// Shows the pins of the page's workflows (page units), in place of those shown before;
        /// they are not markups of a layer and are not saved.
        /// </summary>
        public void ShowWorkflowPins(IEnumerable<Models.Workflows.WorkflowPinInfo> pins) =>
            ShowPins(a => a.IsWorkflowPin, pins.Where(p => p.PageIndex == PageIndex).Select(pin => new AnnotationViewModel(new Annotation
            {
                Id = pin.WorkflowId, Type = AnnotationType.WorkflowPin, Strokes = { new Stroke(new[] { new Point(pin.X * 2, pin.Y * 2) }) }
            }) { WorkflowPinInfo = pin }));

        /// <summary>
        /// Shows the page's issues as pins that open them, as the workflow pins; their author owns them.
        /// </summary>
        public void ShowIssuePins(IEnumerable<Client.Entities.IssueTracking.Issue> issues) =>
            ShowPins(a => a.IsIssue, issues.Where(i => i.Location?.PageIndex == PageIndex).Select(issue => new AnnotationViewModel(new Annotation
            {
                Id = issue.Id, Type = AnnotationType.Issue, IssueId = issue.Id, OwnerId = issue.CreatedById,
                Strokes = { new Stroke(new[] { new Point(issue.Location.X * 2, issue.Location.Y * 2) }) }
            })));

        private void ShowPins(Func<AnnotationViewModel, bool> isPin, IEnumerable<AnnotationViewModel> pins)
        {
            // Removes only the pins of the kind isPin matches, so workflow pins and issue pins
            // replace their own kind only.
            foreach (var pin in Annotations.Where(isPin).ToArray())
            {
                Annotations.Remove(pin);
                Manager?.Remove(new[] { pin }, Guid.Empty);
            }

            // Materialised once, because pins is a lazy query that builds new view models on each
            // enumeration.
            var added = pins.ToArray();
            foreach (var pin in added)
            {
                Prepare(pin);
                Annotations.Add(pin);
            }

            // Added to the manager under Guid.Empty, the same id Remove uses for them above.
            if (added.Length > 0)
                Manager?.Add(added, Guid.Empty, true);
        }

        #endregion

        #region Tools

        /// <summary>
        /// The chosen tool; None lets taps select markups.
        /// </summary>
        public AnnotationType SelectedAnnotationType
        {
            get => _selectedAnnotationType;
            private set
            {
                // SetProperty returns true only on a real change, so the dependent properties are
                // raised only then.
                if (SetProperty(ref _selectedAnnotationType, value))
                {
                    RaisePropertyChanged(nameof(AnnotationSelectedState));
                    RaisePropertyChanged(nameof(IsCountMode));
                }
            }
        }

        public AnnotationToolState AnnotationSelectedState =>
            SelectedAnnotationType == AnnotationType.None ? AnnotationToolState.NotSelected : AnnotationToolState.Selected;

        /// <summary>
        /// The chosen tool measures.
        /// </summary>
        public bool IsMeasureMode
        {
            get => _isMeasureMode;
            private set => SetProperty(ref _isMeasureMode, value);
        }

        public bool IsCountMode => SelectedAnnotationType == AnnotationType.Count;

        public bool IsCountPaused
        {
            get => _isCountPaused;
            set => SetProperty(ref _isCountPaused, value);
        }

        /// <summary>
        /// Set while the middle mouse button pans the document instead of drawing.
        /// </summary>
        public bool InScrollMode { get; set; }

        public EditionMode Mode
        {
            get => _mode;
            set => SetProperty(ref _mode, value);
        }

        public Color CurrentColor
        {
            get => _currentColor;
            set
            {
                // Changing the colour also recolours the selected markups the user may edit, as an
                // undoable step.
                if (SetProperty(ref _currentColor, value))
                    Restyle(a => a.Color = value.ToHex());
            }
        }

        public float CurrentThickness
        {
            get => _currentThickness;
            set => SetProperty(ref _currentThickness, value);
        }

        public LineStyle CurrentLineStyle
        {
            get => _currentLineStyle;
            set
            {
                if (SetProperty(ref _currentLineStyle, value))
                    Restyle(a => a.LineStyle = value);
            }
        }

        /// <summary>
        /// New markups are drawn on this layer.
        /// </summary>
        public LayerViewModel CurrentLayer
        {
            get => _currentLayer;
            set
            {
                // Flags the matching layer as selected and all others as not, even when value
                // equals the current layer.
                foreach (var layer in Layers)
                    layer.IsSelected = layer == value;
                SetProperty(ref _currentLayer, value);
            }
        }

        public MeasureGroupViewModel CurrentMeasureGroup
        {
            get => _currentMeasureGroup;
            set
            {
                foreach (var group in MeasureGroups)
                    group.IsSelected = group == value;
                SetProperty(ref _currentMeasureGroup, value);
            }
        }

        public MeasureGroupViewModel CurrentCountGroup
        {
            get => _currentCountGroup;
            set
            {
                foreach (var group in CountGroups)
                    group.IsSelected = group == value;
                SetProperty(ref _currentCountGroup, value);
            }
        }

        public Stamp CurrentStamp
        {
            get => _currentStamp;
            set => SetProperty(ref _currentStamp, value);
        }

        /// <summary>
        /// Chooses the tool touches draw with; measure tools measure in the current group.
        /// </summary>
        public void SelectTool(AnnotationType type, bool measure = false)
        {
            // A line drawn point by point is finished, or dropped as too small, before the tool
            // changes.
            FinishDrawing();
            ClearSelection();
            // Tape and Scale always measure, whatever measure says.
            IsMeasureMode = measure || type is AnnotationType.Tape or AnnotationType.Scale;
            IsCountPaused = false;
            SelectedAnnotationType = type;
        }

        public void ClearTool() => SelectTool(AnnotationType.None);

        /// <summary>
        /// The style chosen while a markup is selected applies to it.
        /// </summary>
        private void Restyle(Action<Annotation> change)
        {
            // Only markups the user owns, or any markup for the project's owner, are restyled.
            var selected = SelectedAnnotations.Where(a => a.IsOwner || CanEditOtherAnnotations).ToArray();
            if (selected.Length > 0)
                Modify(selected, change, true);
        }

        #endregion

        #region Selection

        public AnnotationViewModel FocusedAnnotation
        {
            get => _focused;
            set
            {
                // In single selection, moving focus to another markup unfocuses the previous one.
                // Multiselect keeps it selected.
                if (_focused != null && _focused != value && !Multiselect && _focused.IsSelected)
                    _focused.SetState(AnnotationState.Unfocused, true);
                _focused = value;
                RefreshSelectedAnnotations();
            }
        }

        public bool Multiselect => _multiSelect.Value;

        /// <summary>
        /// A snapshot array, so unfocusing markups while looping over it doesn't alter the
        /// sequence.
        /// </summary>
        public IEnumerable<AnnotationViewModel> SelectedAnnotations => Annotations.Where(a => a.IsSelected).ToArray();

        /// <summary>
        /// DistinctUntilChanged keeps repeated refreshes with the same count from reaching
        /// subscribers.
        /// </summary>
        public IObservable<int> GetAndObserveSelectedAnnotationsCount() => _selectedCount.DistinctUntilChanged();

        public IObservable<bool> GetAndObserveMultiSelectModeEnabled() => _multiSelect.DistinctUntilChanged();

        public void EnableMultiSelect() => _multiSelect.OnNext(true);

        public void DisableMultiSelect()
        {
            _multiSelect.OnNext(false);
            // Leaving multiselect also drops the whole selection.
            ClearSelection();
        }

        public void SelectAll()
        {
            EnableMultiSelect();
            // Hidden markups and takeoffs are never selected by select-all.
            foreach (var annotation in Annotations.Where(a => a.IsVisible && !a.AnnotationType.IsTakeOffAnnotation()))
                annotation.SetState(AnnotationState.Focused, true);
        }

        public void RefreshSelectedAnnotations() => _selectedCount.OnNext(SelectedAnnotations.Count());

        public void ClearSelection()
        {
            foreach (var annotation in SelectedAnnotations)
                annotation.SetState(AnnotationState.Unfocused, true);
            // Set directly, without the FocusedAnnotation setter, so no further unfocus is
            // attempted.
            _focused = null;
            RefreshSelectedAnnotations();
        }

        /// <summary>
        /// Draws the selection handles of a markup that was selected or let go.
        /// </summary>
        public void OnAnnotationStateChanged(AnnotationViewModel annotation)
        {
            // Both calls use the markup's context id, or "" when it has none.
            if (annotation.IsSelected)
                Manager?.SelectAnnotation(annotation.Id, annotation.AnnotationManagerContextId ?? "");
            else
                Manager?.UnselectAnnotation(annotation.Id, annotation.AnnotationManagerContextId ?? "");
            RefreshSelectedAnnotations();
        }

        #endregion

        #region Touches

        /// <summary>
        /// A press or release: starts, extends or ends a drawing, or the move, resize or rotation
        /// of the selected markup. Nothing modified means the viewer pans.
        /// </summary>
        public TouchLayerResult ReceiveTouch(Point point, TouchState state)
        {
            // Moves and taps go to HandleTouch, which hands presses and releases back here, so the
            // two never call each other in a loop.
            if (state is TouchState.Move or TouchState.Tapped)
                return HandleTouch(point, state);
            // Presses and releases are ignored while panning or when no page is open.
            if (InScrollMode || Document == null)
                return TouchLayerResult.None;

            if (state == TouchState.Started)
            {
                // A press during a line drawn point by point either closes it or adds a point.
                if (_drawing is { HasPolylineBehavior: true } poly)
                {
                    var points = poly.Model.Strokes[0].Points;
                    // With at least three points, a press within Tolerance of the first point
                    // finishes the line.
                    if (points.Length > 2 && points[0].DistanceTo(point) <= Tolerance)
                        return Modified(FinishDrawing());

                    // Otherwise the press adds a point that the following drag moves.
                    poly.Model.Strokes[0] = new Stroke(points.Append(point));
                    Redraw(poly);
                    return Modified(poly);
                }

                // A new drawing needs a tool, counting not paused, and a current layer the account
                // may write to.
                if (AnnotationSelectedState == AnnotationToolState.Selected && !(IsCountMode && IsCountPaused) && CurrentLayer?.CanWrite == true)
                {
                    _drawing = CreateDrawing(point);
                    return Modified(_drawing);
                }

                // An edit starts only on a markup the user may edit, never on a takeoff, and only
                // when the press hits a handle, the markup itself or its rotation box.
                if (_focused is { } focused && (focused.IsOwner || CanEditOtherAnnotations) && !focused.AnnotationType.IsTakeOffAnnotation()
                    && (focused.HitHandle(point, Tolerance) >= 0 || focused.HitTest(point, Tolerance) || focused.RotationBoundingBox?.Contains(point) == true))
                {
                    // Taken before BeginEdit changes anything, so the release can compare it with
                    // the result.
                    _beforeEdit = focused.Model.Copy();
                    _editing = focused;
                    focused.BeginEdit(point, Tolerance);
                    return Modified(focused);
                }

                // Returns None so that the viewer pans.
                return TouchLayerResult.None;
            }

            // This is a release while drawing.
            if (_drawing != null)
            {
                UpdateDrawing(_drawing, point);
                // A click, not a drag, places the first point of a line drawn point by point once.
                if (_drawing.HasPolylineBehavior && _drawing.Model.Strokes[0].Points is [var start, var end] && start.DistanceTo(end) <= Tolerance)
                    _drawing.Model.Strokes[0] = new Stroke(new[] { start });
                // Lines drawn point by point stay in progress after a release; all other shapes
                // finish. For example, a press at (0,0) gives [(0,0),(0,0)], a release at (1,1)
                // with Tolerance 10 leaves [(0,0)], and the next press at (50,0) gives
                // [(0,0),(50,0)].
                return Modified(_drawing.HasPolylineBehavior ? _drawing : FinishDrawing());
            }

            // This is a release that ends a move, resize or rotation.
            if (_editing is { } edited)
            {
                _editing = null;
                edited.EndEdit();
                var after = edited.Model.Copy();
                // Compared as JSON, so a press and release with no change records no undo step and
                // no save.
                if (JsonConvert.SerializeObject(after) != JsonConvert.SerializeObject(_beforeEdit))
                    Record(new[] { new Change(edited.Id, _beforeEdit, after) }, edited);
                return Modified(edited);
            }

            return TouchLayerResult.None;
        }

        /// <summary>
        /// A drag step drawing or editing, or a tap: the markups under it, the topmost one picked.
        /// A tap on nothing lets the selection go.
        /// </summary>
        public TouchLayerResult HandleTouch(Point point, TouchState state)
        {
            switch (state)
            {
                case TouchState.Started:
                case TouchState.Released:
                    return ReceiveTouch(point, state);
                // A drag with no drawing or edit in progress falls to default and returns None.
                case TouchState.Move when _drawing != null:
                    UpdateDrawing(_drawing, point);
                    return Modified(_drawing);
                case TouchState.Move when _editing != null:
                    _editing.ContinueEdit(point);
                    Redraw(_editing);
                    return Modified(_editing);
                case TouchState.Tapped:
                    // The list is reversed so the markup added last, which is drawn on top, comes
                    // first.
                    var touched = Annotations.Where(a => a.IsVisible && a.HitTest(point, Tolerance)).Reverse().ToArray();
                    // A tap on empty space keeps the selection in multiselect.
                    if (touched.Length == 0 && !Multiselect)
                        ClearSelection();
                    // Reports all hit markups, but only the topmost as modified.
                    return new TouchLayerResult { TouchedAnnotations = touched, ModifiedAnnotations = touched.Take(1).ToArray() };
                default:
                    return TouchLayerResult.None;
            }
        }

        /// <summary>
        /// The viewer zooms unless a markup is being drawn or edited.
        /// </summary>
        public TouchLayerResult HandleZoom(Point anchor, double scaleFactor) =>
            new() { GiveBackTouchToView = _editing == null && (_drawing == null || _drawing.HasPolylineBehavior) };

        /// <summary>
        /// Ends the line or outline being drawn point by point.
        /// </summary>
        public AnnotationViewModel FinishDrawing()
        {
            // _drawing is cleared first, so it is empty however this method returns.
            var drawn = _drawing;
            _drawing = null;
            if (drawn == null)
                return null;

            var box = drawn.BoundingBox;
            // A box shape is too small when its width plus height stays under Tolerance. Pencil
            // strokes, point shapes and text are never too small by size. A line needs 2 points
            // and an area 3; for example, an area with 2 points is dropped.
            var tooSmall = !drawn.IsPointShape && !drawn.HasPencilBehavior && drawn.AnnotationType is not (AnnotationType.Text or AnnotationType.TextBox)
                && (box == null || box.Width + box.Height < Tolerance)
                || drawn.HasPolylineBehavior && drawn.Model.Strokes[0].Points.Length < (drawn.IsArea ? 3 : 2);
            // Scale drawings are never kept as markups; they only feed the calibration popover.
            if (tooSmall || drawn.AnnotationType == AnnotationType.Scale)
            {
                RemoveFromPage(drawn);
                if (!tooSmall)
                    AnnotationPopovers.Show<CalibrationAndRatioViewModel, AnnotationViewModel>(drawn).FireAndForget();
                // Returns null for a dropped drawing, and the scale line for a scale drawing,
                // although it was not saved.
                return tooSmall ? null : drawn;
            }

            // The finished drawing becomes an undo step that adds it.
            drawn.SetState(AnnotationState.Complete, false);
            drawn.NotifyGeometryChanged();
            Record(new[] { new Change(drawn.Id, null, drawn.Model.Copy()) }, drawn);
            RefreshGroups();
            // Text opens its editor, and photo and file pins open photo picking.
            if (drawn.AnnotationType is AnnotationType.Text or AnnotationType.TextBox)
                ShowTextAccessory(drawn, Manager?.GetAccessoryPositionRect(drawn));
            else if (drawn.AnnotationType is AnnotationType.Photo or AnnotationType.File)
                ShowSelectPhoto(drawn, true, true);
            return drawn;
        }

        private AnnotationViewModel CreateDrawing(Point point)
        {
            var type = SelectedAnnotationType;
            // Tape and Scale are not measures in a group, even in measure mode.
            var measure = IsMeasureMode && type is not (AnnotationType.Tape or AnnotationType.Scale);
            // Count markups take the count group, and other measures the measure group. For
            // example, Count gives the current count group, and a Line in measure mode gives the
            // measure group.
            var group = type == AnnotationType.Count ? CurrentCountGroup : measure ? CurrentMeasureGroup : null;
            // A group's colour wins over the chosen colour. InitialScale keeps the zoom the markup
            // was drawn at.
            var model = new Annotation
            {
                Id = Guid.NewGuid(), ProjectId = Document.ProjectId, DocumentId = Document.Id, PageIndex = PageIndex, LayerId = CurrentLayer.Id,
                GroupId = group?.Id, Type = type, IsMeasure = measure, Color = (group?.Color ?? CurrentColor).ToHex(), Thickness = CurrentThickness,
                LineStyle = CurrentLineStyle, InitialScale = CurrentScale, FontSize = 40, OwnerId = AccountId, OwnerName = OwnerName(),
                StampId = type == AnnotationType.Stamp ? CurrentStamp?.Id : null,
                CountInfo = group != null && type == AnnotationType.Count ? new CountInfo { Type = group.CountType } : null,
                Strokes = { new Stroke(new[] { point }) }
            };
            var annotation = CreateViewModel(model);
            _drawStart = point;
            // A line starts with two points at the press so a drag moves the second one. A text
            // box starts 300 by 80 screen points, so at scale 2 it is 150 by 40 page units.
            if (annotation.HasPolylineBehavior)
                model.Strokes[0] = new Stroke(new[] { point, point });
            else if (!annotation.IsPointShape && !annotation.HasPencilBehavior)
                annotation.SetCorners(point, type is AnnotationType.Text or AnnotationType.TextBox ? point.Offset(300 / CurrentScale, 80 / CurrentScale) : point);
            // Added to the page at once, so it shows while being drawn.
            annotation.SetState(AnnotationState.Drawing, false);
            AddToPage(annotation);
            return annotation;
        }

        private void UpdateDrawing(AnnotationViewModel annotation, Point point)
        {
            var first = annotation.Model.Strokes[0].Points;
            // Pencil strokes grow by each point, lines move their last point, and point shapes
            // follow the finger. Box shapes stretch from the press point, and text keeps its size.
            if (annotation.HasPencilBehavior)
                annotation.Model.Strokes[0] = new Stroke(first.Append(point));
            else if (annotation.HasPolylineBehavior)
                first[^1] = point;
            else if (annotation.IsPointShape)
                annotation.Model.Strokes[0] = new Stroke(new[] { point });
            else if (annotation.AnnotationType is not (AnnotationType.Text or AnnotationType.TextBox))
                annotation.SetCorners(_drawStart, point);
            annotation.NotifyGeometryChanged();
            Redraw(annotation);
        }

        /// <summary>
        /// A null markup yields None. Otherwise the touch is kept from the viewer.
        /// </summary>
        private static TouchLayerResult Modified(AnnotationViewModel annotation) =>
            annotation == null ? TouchLayerResult.None : new TouchLayerResult { ModifiedAnnotations = new[] { annotation }, GiveBackTouchToView = false };

        #endregion

        #region Changes

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        public void Undo() => Replay(_undo, _redo, c => c.Before);

        public void Redo() => Replay(_redo, _undo, c => c.After);

        /// <summary>
        /// The popped step goes onto the other stack, so Undo and Redo move the same step back and
        /// forth.
        /// </summary>
        private void Replay(Stack<Change[]> from, Stack<Change[]> to, Func<Change, Annotation> state)
        {
            if (from.Count == 0)
                return;
            // Drawing and selection are ended first, so no half-drawn markup is mixed into the
            // replayed states.
            FinishDrawing();
            ClearSelection();
            var changes = from.Pop();
            to.Push(changes);
            foreach (var change in changes)
                Apply(change.Id, state(change));
            RefreshGroups();
            RaiseUndoChanged();
        }

        /// <summary>
        /// Brings a markup to the given state on the page and queues its save, without touching the
        /// undo stacks.
        /// </summary>
        private void Apply(Guid id, Annotation state)
        {
            var annotation = Annotations.FirstOrDefault(a => a.Id == id);
            if (state == null)
            {
                if (annotation != null)
                    RemoveFromPage(annotation);
                // The delete is queued even when the markup isn't on the page.
                Enqueue(() => DeleteEntity<Annotation>(AnnotationsCollection, id));
                return;
            }

            // A copy, so later edits of the view model can't alter the state kept in history.
            var copy = state.Copy();
            if (annotation == null)
            {
                // A markup that is missing, for example one whose deletion is being undone, is
                // created again.
                AddToPage(CreateViewModel(copy));
            }
            else
            {
                // An existing markup may change layer and group before its fields are updated.
                MoveToLayer(annotation, copy.LayerId);
                annotation.Group = FindGroup(copy.GroupId);
                annotation.Update(copy);
                annotation.RefreshMeasure(Calibration);
                Redraw(annotation);
            }

            // Saved with a fresh UpdatedAt, in queue order after earlier saves.
            Enqueue(() => SaveEntity(AnnotationsCollection, Stamped(copy)));
        }

        /// <summary>
        /// Keeps the changes for undo and saves the new states.
        /// </summary>
        private void Record(Change[] changes, AnnotationViewModel redraw = null)
        {
            // The caller has already applied these changes; only history and storage are handled
            // here.
            _undo.Push(changes);
            _redo.Clear();
            foreach (var change in changes)
            {
                var state = change.After;
                // The state is copied when the queued save runs, and Stamped changes only that
                // copy.
                Enqueue(() => state == null ? DeleteEntity<Annotation>(AnnotationsCollection, change.Id) : SaveEntity(AnnotationsCollection, Stamped(state.Copy())));
            }

            if (redraw != null)
                Redraw(redraw);
            RaiseUndoChanged();
        }

        /// <summary>
        /// Builds a before and after copy for each markup, applies the after state, and saves it.
        /// Takeoffs are skipped.
        /// </summary>
        private void Modify(IEnumerable<AnnotationViewModel> annotations, Action<Annotation> change, bool userAction)
        {
            var changes = new List<Change>();
            foreach (var annotation in annotations.Where(a => !a.AnnotationType.IsTakeOffAnnotation()).ToArray())
            {
                var before = annotation.Model.Copy();
                var after = before.Copy();
                change(after);
                changes.Add(new Change(annotation.Id, before, after));
                Apply(annotation.Id, after);
            }

            // With nothing changed, no undo step is pushed.
            if (changes.Count == 0)
                return;
            // When userAction is false the change is applied and saved but cannot be undone, and
            // the redo stack stays.
            if (userAction)
            {
                _undo.Push(changes.ToArray());
                _redo.Clear();
                RaiseUndoChanged();
            }

            RefreshGroups();
        }

        private void RaiseUndoChanged()
        {
            RaisePropertyChanged(nameof(CanUndo));
            RaisePropertyChanged(nameof(CanRedo));
        }

        public void DeleteAnnotations(IEnumerable<AnnotationViewModel> annotations)
        {
            // Only deletable markups that the user may edit are deleted.
            var deleted = annotations.Where(a => !a.CannotBeDeleted && (a.IsOwner || CanEditOtherAnnotations)).ToArray();
            if (deleted.Length == 0)
                return;
            foreach (var annotation in deleted)
                RemoveFromPage(annotation);
            // The models are copied after removal from the page; that is still the last state,
            // which undo brings back.
            Record(deleted.Select(a => new Change(a.Id, a.Model.Copy(), null)).ToArray());
            RefreshGroups();
        }

        public void DeleteSelected() => DeleteAnnotations(SelectedAnnotations);

        public void Close(AnnotationViewModel annotation, bool overrideAsUserAction) => Close(new[] { annotation }, overrideAsUserAction);

        /// <summary>
        /// Markups that can't be closed are left out.
        /// </summary>
        public void Close(IEnumerable<AnnotationViewModel> annotations, bool overrideAsUserAction) =>
            Modify(annotations.Where(a => !a.CannotBeClosed), a => a.IsClosed = true, overrideAsUserAction);

        public void Reopen(AnnotationViewModel annotation, bool overrideAsUserAction) => Reopen(new[] { annotation }, overrideAsUserAction);

        public void Reopen(IEnumerable<AnnotationViewModel> annotations, bool overrideAsUserAction) =>
            Modify(annotations, a => a.IsClosed = false, overrideAsUserAction);

        /// <summary>
        /// The photos of a photo or file pin, by id.
        /// </summary>
        public void SetPhotos(AnnotationViewModel annotation, IEnumerable<string> photoIds) =>
            Modify(new[] { annotation }, a => a.PhotoIds = photoIds.ToList(), true);

        public void FillAnnotation(AnnotationViewModel annotation, bool fill, bool userAction) => Modify(new[] { annotation }, a => a.IsFilled = fill, userAction);

        /// <summary>
        /// Only markups that can be filled are changed.
        /// </summary>
        public void FillAnnotations(IEnumerable<AnnotationViewModel> annotations, bool fill) =>
            Modify(annotations.Where(a => a.HasFillBehavior), a => a.IsFilled = fill, true);

        public void UpdateText(AnnotationViewModel annotation, string text, string description) =>
            Modify(new[] { annotation }, a =>
            {
                a.Text = text;
                // Description is set only when given, or when the markup already has text info, so
                // null doesn't add an empty TextInfo.
                if (description != null || a.TextInfo != null)
                    (a.TextInfo ??= new TextInfo()).Description = description;
            }, true);

        /// <summary>
        /// Types a length (metres) over a measured segment; null gives back the measured one.
        /// </summary>
        public void SetLengthOverride(AnnotationViewModel annotation, int segment, double? metres) =>
            Modify(new[] { annotation }, a =>
            {
                // Pads the list with nulls up to the segment. Segment 2 on an empty list gives
                // [null, null, metres].
                while (a.LengthOverrides.Count <= segment)
                    a.LengthOverrides.Add(null);
                a.LengthOverrides[segment] = metres;
            }, true);

        /// <summary>
        /// Measures stay on their layer, except Tape.
        /// </summary>
        public void ChangeLayer(IEnumerable<AnnotationViewModel> annotations, LayerViewModel layer) =>
            Modify(annotations.Where(a => !a.IsMeasure || a.AnnotationType == AnnotationType.Tape), a => a.LayerId = layer.Id, true);

        public void ChangeGroup(IEnumerable<AnnotationViewModel> annotations, MeasureGroupViewModel group) =>
            Modify(annotations.Where(a => a.IsCount == group.IsCountGroup && (a.IsMeasure || a.IsCount)), a =>
            {
                a.GroupId = group.Id;
                a.Color = group.Color.ToHex();
            }, true);

        public void MakePublic(AnnotationViewModel annotation, bool overrideAsUserAction) => MakePublic(new[] { annotation }, overrideAsUserAction);

        /// <summary>
        /// Only markups the user owns move. Nothing happens when the target default layer doesn't
        /// exist.
        /// </summary>
        public void MakePublic(IEnumerable<AnnotationViewModel> annotations, bool overrideAsUserAction) =>
            MoveToDefaultLayer(annotations, l => l.IsPublicDefault, overrideAsUserAction);

        public void MakePrivate(AnnotationViewModel annotation, bool overrideAsUserAction) => MakePrivate(new[] { annotation }, overrideAsUserAction);

        public void MakePrivate(IEnumerable<AnnotationViewModel> annotations, bool overrideAsUserAction) =>
            MoveToDefaultLayer(annotations, l => l.IsPrivateDefault, overrideAsUserAction);

        /// <summary>
        /// Makes the measures, and the others of their groups, public.
        /// </summary>
        public void MakePublicGroup(AnnotationViewModel annotation, bool overrideAsUserAction) => MakePublicGroup(new[] { annotation }, overrideAsUserAction);

        public void MakePublicGroup(IEnumerable<AnnotationViewModel> annotations, bool overrideAsUserAction) =>
            MoveToDefaultLayer(WithGroups(annotations), l => l.IsPublicDefault, overrideAsUserAction);

        public void MakePrivateGroup(AnnotationViewModel annotation, bool overrideAsUserAction) => MakePrivateGroup(new[] { annotation }, overrideAsUserAction);

        public void MakePrivateGroup(IEnumerable<AnnotationViewModel> annotations, bool overrideAsUserAction) =>
            MoveToDefaultLayer(WithGroups(annotations), l => l.IsPrivateDefault, overrideAsUserAction);

        private IEnumerable<AnnotationViewModel> WithGroups(IEnumerable<AnnotationViewModel> annotations)
        {
            // Adds the user's other markups in the same groups. Union keeps each markup once.
            var groups = annotations.Select(a => a.Group).Where(g => g != null).ToHashSet();
            return annotations.Union(Annotations.Where(a => a.Group != null && groups.Contains(a.Group) && a.IsOwner));
        }

        private void MoveToDefaultLayer(IEnumerable<AnnotationViewModel> annotations, Func<LayerViewModel, bool> isTarget, bool userAction)
        {
            if (Layers.FirstOrDefault(isTarget) is { } layer)
                Modify(annotations.Where(a => a.IsOwner), a => a.LayerId = layer.Id, userAction);
        }

        #endregion

        #region Clipboard

        /// <summary>
        /// Copies of the markups copied or cut; null when nothing was.
        /// </summary>
        public IReadOnlyList<Annotation> CopiedAnnotations { get; private set; }

        public void SetCopiedAnnotation(AnnotationViewModel annotation) => SetCopiedAnnotation(new[] { annotation });

        public void SetCopiedAnnotation(IEnumerable<AnnotationViewModel> annotations)
        {
            // When nothing can be copied, the previous clipboard is kept.
            var copied = annotations.Where(a => !a.CannotBeCopied).Select(a => a.Model.Copy()).ToList();
            if (copied.Count > 0)
                CopiedAnnotations = copied;
        }

        public void SetCutAnnotation(AnnotationViewModel annotation) => SetCutAnnotation(new[] { annotation });

        public void SetCutAnnotation(IEnumerable<AnnotationViewModel> annotations)
        {
            // Issue pins are not cut, and only markups the user may edit are cut.
            var cut = annotations.Where(a => !a.CannotBeCopied && !a.IsIssue && (a.IsOwner || CanEditOtherAnnotations)).ToArray();
            SetCopiedAnnotation(cut);
            DeleteAnnotations(cut);
        }

        /// <summary>
        /// Pastes the copied markups centred on the point, on the current layer.
        /// </summary>
        public Task PasteAnnotation(Point point)
        {
            // Nothing is pasted with an empty clipboard or no page open.
            if (CopiedAnnotations is not { Count: > 0 } copied || Document == null)
                return Task.CompletedTask;
            // Centres the copies on the point. Copies spanning (0,0) to (100,50) have centre
            // (50,25), so a paste at (200,200) moves them by (150,175). Copies with no points are
            // not moved.
            var center = Rectangle.Around(copied.SelectMany(a => a.Strokes).SelectMany(s => s.Points))?.Center() ?? point;
            var pasted = copied.Select(a => Pasted(a, Document, PageIndex, point.X - center.X, point.Y - center.Y)).ToArray();
            ClearSelection();
            foreach (var annotation in pasted)
                AddToPage(CreateViewModel(annotation));
            Record(pasted.Select(a => new Change(a.Id, null, a.Copy())).ToArray());
            RefreshGroups();
            // Completes when the pasted markups are saved.
            return WhenSaved();
        }

        /// <summary>
        /// Pastes the copied markups at their place on every other page of the document.
        /// </summary>
        public async Task PasteAnnotationOnAllPages()
        {
            if (CopiedAnnotations is not { Count: > 0 } copied || Document is not { } document)
                return;
            var pages = await _client.GetList<DocumentPage>("pages", default, ("documentId", document.Id));
            // Pages are numbered from 1, and the open page is skipped.
            foreach (var page in pages.Where(p => p.Number - 1 != PageIndex))
            {
                foreach (var annotation in copied)
                    await SaveEntity(AnnotationsCollection, Pasted(annotation, document, page.Number - 1, 0, 0));
            }
        }

        /// <summary>
        /// Pastes the copied markups at their place on the first page of the folder's other
        /// documents.
        /// </summary>
        public async Task PasteAnnotationOnAllFolderDocuments()
        {
            if (CopiedAnnotations is not { Count: > 0 } copied || Document is not { } document)
                return;
            var documents = await _client.GetList<Document>("documents", default, ("projectId", document.ProjectId));
            // Only the first page, index 0, of each other document in the same folder gets the
            // copies.
            foreach (var other in documents.Where(d => d.FolderId == document.FolderId && d.Id != document.Id))
            {
                foreach (var annotation in copied)
                    await SaveEntity(AnnotationsCollection, Pasted(annotation, other, 0, 0, 0));
            }
        }

        private Annotation Pasted(Annotation source, Document document, int pageIndex, double dx, double dy)
        {
            var copy = source.Copy();
            // Each paste gets a new id and belongs to the user pasting.
            copy.Id = Guid.NewGuid();
            copy.DocumentId = document.Id;
            copy.ProjectId = document.ProjectId;
            copy.PageIndex = pageIndex;
            copy.Strokes = copy.Strokes.Select(s => s.Copy(dx, dy)).ToList();
            copy.OwnerId = AccountId;
            copy.OwnerName = OwnerName();
            // On this document, a layer that is unknown or read-only becomes the current layer. On
            // another document the layer id stays as copied.
            if (document.Id != Document?.Id || FindLayer(copy.LayerId)?.CanWrite != true)
                copy.LayerId = document.Id == Document?.Id ? CurrentLayer.Id : copy.LayerId;
            // Groups belong to a document, so copies on another document lose theirs.
            if (document.Id != Document?.Id)
                copy.GroupId = null;
            return copy;
        }

        #endregion

        #region Layers and groups

        public Task<LayerViewModel> AddLayer(string name) => AddLayer(name, LayerPermission.Private);

        public async Task<LayerViewModel> AddLayer(string name, LayerPermission permission)
        {
            // Layers added here are never default layers.
            var layer = AddLayerViewModel(await SaveEntity(LayersCollection, NewLayer(name, permission, false)));
            return layer;
        }

        /// <summary>
        /// Saves a layer's new name, permission or users.
        /// </summary>
        public async Task UpdateLayer(LayerViewModel layer, Action<Layer> change)
        {
            var model = layer.Model;
            change(model);
            // The model is changed in place before the save, and the layer view model then takes
            // the saved entity.
            layer.Update(await SaveEntity(LayersCollection, model));
        }

        /// <summary>
        /// Shares a layer with the users (account ids) only.
        /// </summary>
        public Task ShareLayer(LayerViewModel layer, IEnumerable<string> accountIds) =>
            UpdateLayer(layer, l =>
            {
                l.Permission = LayerPermission.Shared;
                l.SharedWith = accountIds.ToList();
            });

        /// <summary>
        /// Deletes a layer of the account with its markups; default layers stay.
        /// </summary>
        public async Task DeleteLayer(LayerViewModel layer)
        {
            // Default layers and layers of other accounts are not deleted.
            if (layer.Model.IsDefault || !layer.IsOwner)
                return;
            var annotations = layer.Annotations.ToArray();
            foreach (var annotation in annotations)
            {
                Annotations.Remove(annotation);
                // Each markup is deleted one after another, without an undo step.
                await DeleteEntity<Annotation>(AnnotationsCollection, annotation.Id);
            }

            layer.PropertyChanged -= OnLayerChanged;
            Layers.Remove(layer);
            Manager?.DeleteLayer(layer.Id);
            if (CurrentLayer == layer)
                CurrentLayer = Layers.First();
            await DeleteEntity<Layer>(LayersCollection, layer.Id);
            RefreshGroups();
        }

        public async Task<MeasureGroupViewModel> AddGroup(string name, Color color, bool isCountGroup)
        {
            var group = new MeasureGroupViewModel(await SaveEntity(GroupsCollection, new MeasureGroup
            {
                Id = Guid.NewGuid(), DocumentId = Document.Id, Name = name, Color = color.ToHex(), IsCountGroup = isCountGroup
            }));
            (isCountGroup ? CountGroups : MeasureGroups).Add(group);
            return group;
        }

        /// <summary>
        /// Saves a group's change; its markups take its colour.
        /// </summary>
        public async Task UpdateGroup(MeasureGroupViewModel group, Action<MeasureGroup> change)
        {
            var model = group.Model;
            change(model);
            group.Update(await SaveEntity(GroupsCollection, model));
            var members = Annotations.Where(a => a.Group == group && a.Model.Color != model.Color).ToArray();
            // Recolours only members whose colour differs. This cannot be undone.
            Modify(members, a => a.Color = model.Color, false);
            foreach (var annotation in Annotations.Where(a => a.Group == group))
                annotation.RefreshMeasure(Calibration);
            RefreshGroups();
        }

        /// <summary>
        /// Deletes a group; its markups go to the default group.
        /// </summary>
        public async Task DeleteGroup(MeasureGroupViewModel group)
        {
            // Default groups stay.
            if (group.IsDefault)
                return;
            var groups = group.IsCountGroup ? CountGroups : MeasureGroups;
            var fallback = groups.First(g => g.IsDefault);
            // Moving the markups to the default group is recorded as an undo step. The group's
            // deletion is not.
            ChangeGroup(Annotations.Where(a => a.Group == group).ToArray(), fallback);
            groups.Remove(group);
            if (CurrentMeasureGroup == group)
                CurrentMeasureGroup = fallback;
            if (CurrentCountGroup == group)
                CurrentCountGroup = fallback;
            await DeleteEntity<MeasureGroup>(GroupsCollection, group.Id);
        }

        /// <summary>
        /// Sets the page's scale: modelLength annotation units measure realLength in the unit. The
        /// measures are measured again.
        /// </summary>
        public async Task SetCalibration(double modelLength, double realLength, UnitType unit, double? ratio = null)
        {
            var calibration = new Calibration
            {
                Id = Calibration?.Id ?? Guid.NewGuid(), DocumentId = Document.Id, PageIndex = PageIndex,
                ModelLength = modelLength, RealLength = realLength, Unit = unit, Ratio = ratio
            };
            Calibration = await SaveEntity(CalibrationsCollection, calibration);
            // Only measures are measured again and redrawn.
            foreach (var annotation in Annotations.Where(a => a.IsMeasure))
            {
                annotation.RefreshMeasure(Calibration);
                Redraw(annotation);
            }

            RefreshGroups();
        }

        private Layer NewLayer(string name, LayerPermission permission, bool isDefault) => new()
        {
            Id = Guid.NewGuid(), ProjectId = Document.ProjectId, Name = name, Permission = permission, IsDefault = isDefault,
            OwnerId = permission == LayerPermission.Private || !isDefault ? AccountId : null, OwnerName = OwnerName()
        };

        private LayerViewModel AddLayerViewModel(Layer layer)
        {
            var viewModel = new LayerViewModel(layer, AccountId)
            {
                IsVisible = _repository.Get<LayerVisibility>(layer.Id)?.IsVisible ?? true
            };
            viewModel.PropertyChanged += OnLayerChanged;
            Layers.Add(viewModel);
            return viewModel;
        }

        /// <summary>
        /// A layer shown or hidden shows or hides its markups, and is remembered on this computer.
        /// </summary>
        private void OnLayerChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only visibility changes are handled.
            if (e.PropertyName != nameof(LayerViewModel.IsVisible) || sender is not LayerViewModel layer)
                return;
            _repository.Save(layer.Id, new LayerVisibility { LayerId = layer.Id, IsVisible = layer.IsVisible });
            foreach (var annotation in layer.Annotations)
            {
                // A markup that becomes hidden is also unselected.
                if (!layer.IsVisible && annotation.IsSelected)
                    annotation.SetState(AnnotationState.Unfocused, true);
                annotation.RaisePropertyChanged(nameof(AnnotationViewModel.IsVisible));
            }

            Manager?.UpdateAnnotationsVisibilityForLayer(layer.Id);
        }

        private void RefreshGroups()
        {
            foreach (var group in CountGroups.Concat(MeasureGroups))
            {
                var members = Annotations.Where(a => a.Group == group).ToArray();
                // Counts the group's members on the page.
                group.Count = members.Length;
                var lengths = members.Select(a => a.Measure?.PerimeterLength).ToArray();
                // Count groups and empty groups show no total. One member without a length makes
                // the total null; lengths 2.5 and 1.5 give 4.
                group.TotalText = group.IsCountGroup || lengths.Length == 0 ? null
                    : MeasureViewModel.FormatLength(lengths.Any(l => l == null) ? null : lengths.Sum(), group.DisplayUnitType);
            }
        }

        private LayerViewModel FindLayer(Guid id) => Layers.FirstOrDefault(l => l.Id == id);

        private MeasureGroupViewModel FindGroup(Guid? id) => id == null ? null : CountGroups.Concat(MeasureGroups).FirstOrDefault(g => g.Id == id);

        #endregion

        #region Page markups

        private AnnotationViewModel CreateViewModel(Annotation model)
        {
            var annotation = new AnnotationViewModel(model) { Layer = FindLayer(model.LayerId) };
            // A markup without a known group falls back to the default group of its kind; other
            // markups get none.
            annotation.Group = FindGroup(model.GroupId)
                ?? (annotation.IsCount ? CountGroups.FirstOrDefault(g => g.IsDefault) : model.IsMeasure ? MeasureGroups.FirstOrDefault(g => g.IsDefault) : null);
            if (annotation.AnnotationType == AnnotationType.Stamp)
                annotation.Stamp = Stamps.FirstOrDefault(s => s.Id == model.StampId);
            Prepare(annotation);
            annotation.RefreshMeasure(Calibration);
            return annotation;
        }

        private void Prepare(AnnotationViewModel annotation)
        {
            annotation.AnnotationService = this;
            // Each markup gets the account and the rotation current when it is prepared.
            annotation.AccountId = AccountId;
            annotation.DocumentRotation = _orientation.CurrentRotation;
        }

        private void AddToPage(AnnotationViewModel annotation)
        {
            // A markup whose layer isn't loaded goes on the current layer.
            annotation.Layer ??= FindLayer(annotation.Model.LayerId) ?? CurrentLayer;
            annotation.Layer.Annotations.Add(annotation);
            Annotations.Add(annotation);
            Manager?.Add(new[] { annotation }, annotation.Layer.Id, annotation.Layer.IsVisible);
        }

        private void RemoveFromPage(AnnotationViewModel annotation)
        {
            // Unselected first, so the manager removes its handles before it goes.
            if (annotation.IsSelected)
                annotation.SetState(AnnotationState.Unfocused, true);
            if (_focused == annotation)
                _focused = null;
            annotation.Layer?.Annotations.Remove(annotation);
            Annotations.Remove(annotation);
            // Guid.Empty is used when the markup has no layer, as pins do.
            Manager?.Remove(new[] { annotation }, annotation.Layer?.Id ?? Guid.Empty);
            RefreshSelectedAnnotations();
        }

        private void MoveToLayer(AnnotationViewModel annotation, Guid layerId)
        {
            // Nothing happens when the markup is already there or the target layer isn't loaded.
            if (annotation.Layer?.Id == layerId || FindLayer(layerId) is not { } layer)
                return;
            Manager?.Remove(new[] { annotation }, annotation.Layer?.Id ?? Guid.Empty);
            annotation.Layer?.Annotations.Remove(annotation);
            annotation.Layer = layer;
            layer.Annotations.Add(annotation);
            Manager?.Add(new[] { annotation }, layer.Id, layer.IsVisible);
        }

        /// <summary>
        /// A markup without a context id is drawn in "Main".
        /// </summary>
        private void Redraw(AnnotationViewModel annotation) =>
            Manager?.Draw(annotation.Id, annotation.AnnotationManagerContextId ?? "Main", true);

        #endregion

        #region Popovers

        public void ShowTextAccessory(AnnotationViewModel annotation, object anchor) =>
            AnnotationPopovers.Show<TextAccessoryViewModel, AnnotationViewModel>(annotation, anchor).FireAndForget();

        public void ShowMeasureOverrideAccessory(AnnotationViewModel annotation)
        {
            // A null markup shows nothing.
            if (annotation != null)
                AnnotationPopovers.Show<MeasureAccessoryViewModel, AnnotationViewModel>(annotation, Manager?.GetAccessoryPositionRect(annotation)).FireAndForget();
        }

        public void ShowEstimateLegend(SmartPathAnnotationViewModel annotation, bool fromSelection) =>
            AnnotationPopovers.Show<EstimateLegendPopupViewModel, SmartPathAnnotationViewModel>(annotation, Manager?.GetAccessoryPositionRect(annotation)).FireAndForget();

        public void ShowEstimateStickyNote(SmartPathAnnotationViewModel annotation, bool fromSelection) =>
            AnnotationPopovers.Show<EstimateStickyNotePopupViewModel, SmartPathAnnotationViewModel>(annotation, Manager?.GetAccessoryPositionRect(annotation)).FireAndForget();

        public void ShowEstimateComment(SmartPathAnnotationViewModel annotation, bool fromSelection) =>
            AnnotationPopovers.Show<EstimateCommentPopupViewModel, SmartPathAnnotationViewModel>(annotation, Manager?.GetAccessoryPositionRect(annotation)).FireAndForget();

        public void ShowViewHyperlink(AnnotationViewModel annotation, bool canEdit) => HyperlinkPopupRequested?.Invoke(this, (annotation, canEdit));

        /// <summary>
        /// The request goes only to subscribers of the event; with none it is dropped.
        /// </summary>
        public void ShowSelectPhoto(AnnotationViewModel annotation, bool canEdit, bool isNew) => PhotoPopupRequested?.Invoke(this, (annotation, canEdit));

        /// <summary>
        /// Opens the issue the pin stands for.
        /// </summary>
        public void ShowIssue(AnnotationViewModel annotation, bool canEdit, bool isNew) => ShowIssueAsync(annotation).FireAndForget();

        private async Task ShowIssueAsync(AnnotationViewModel annotation)
        {
            if (annotation.Model.IssueId is not { } issueId)
                return;
            // The issue is looked up among the project's issues; an unknown id shows nothing.
            var issue = (await Mvx.IoCProvider.Resolve<IssueService>().GetIssues(Document.ProjectId)).FirstOrDefault(i => i.Id == issueId);
            if (issue != null)
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<IssueDetailViewModel, Client.Entities.IssueTracking.Issue>(issue);
        }

        /// <summary>
        /// A workflow pin's menu next to it, from the menu of the pin one may edit (every pin: it
        /// has no owner); a tap of one who may not shows its popup.
        /// </summary>
        public void ShowWorkflow(AnnotationViewModel annotation, bool canEdit)
        {
            if (annotation.WorkflowPinInfo == null)
                return;
            var anchor = Manager?.GetAccessoryPositionRect(annotation);
            (canEdit
                ? AnnotationPopovers.ShowMenu<WorkflowPinMenuViewModel, Models.Workflows.WorkflowPinInfo>(annotation.WorkflowPinInfo, anchor)
                : AnnotationPopovers.Show<WorkflowPinLinkViewModel, Models.Workflows.WorkflowPinInfo>(annotation.WorkflowPinInfo, anchor)).FireAndForget();
        }

        /// <summary>
        /// The next tap on a layer in the layers popover moves the selected markups there.
        /// </summary>
        public void EnableAnnotationChangeLayerMode()
        {
            // The mode stays set until something resets it; Close sets it back to Normal.
            Mode = EditionMode.Layers;
            AnnotationPopovers.Show<ManageLayersViewModel, bool>(false).FireAndForget();
        }

        /// <summary>
        /// The next tap on a group in the groups popover moves the selected measures there.
        /// </summary>
        public void EnableAnnotationChangeMeasureGroupMode()
        {
            Mode = EditionMode.MeasureGroups;
            AnnotationPopovers.Show<MeasureGroupsViewModel, bool>(false).FireAndForget();
        }

        /// <summary>
        /// Adds the image as a stamp of the project; white shows transparent.
        /// </summary>
        public async Task<Stamp> AddStamp(TakeOrSelectPhotoResult file)
        {
            // The id is a GUID written as 32 hex digits without hyphens.
            var fileId = Guid.NewGuid().ToString("N");
            // Uploads the bytes in memory, or reads the file at Path when there are none.
            await _client.PutFile(fileId, file.PhotoBytes ?? await File.ReadAllBytesAsync(file.Path));
            // The name comes from the original file name, else the path, else the file id.
            var stamp = await SaveEntity("stamps", new Stamp
            {
                Id = Guid.NewGuid(), ProjectId = Document.ProjectId, ImageFileId = fileId, TransparentBackground = true,
                Name = Path.GetFileNameWithoutExtension(file.OriginalFileName ?? file.Path ?? fileId)
            });
            Stamps.Add(stamp);
            return stamp;
        }

        public async Task DeleteStamp(Stamp stamp)
        {
            await DeleteEntity<Stamp>("stamps", stamp.Id);
            Stamps.Remove(stamp);
            // A deleted stamp is no longer the current one.
            if (CurrentStamp == stamp)
                CurrentStamp = null;
        }

        /// <summary>
        /// Gives null for a missing stamp or a stamp without an image.
        /// </summary>
        public string GetStampUrl(Stamp stamp) => stamp?.ImageFileId == null ? null : _client.FileUrl(stamp.ImageFileId).AbsoluteUri;

        #endregion

        #region Storage

        private string OwnerName()
        {
            var account = _accountService.Account;
            // "First Last", trimmed. With both names empty the e-mail is used, and signed out
            // gives null.
            return account == null ? null : $"{account.FirstName} {account.LastName}".Trim() is { Length: > 0 } name ? name : account.Email;
        }

        private static Annotation Stamped(Annotation annotation)
        {
            // Changes the object it gets, so callers pass copies.
            annotation.UpdatedAt = DateTimeOffset.Now;
            return annotation;
        }

        /// <summary>
        /// Runs the work after the work queued before it; a failure is logged.
        /// </summary>
        private void Enqueue(Func<Task> work)
        {
            var previous = _pending;
            // The new task waits for the previous one, so saves reach the service in the order
            // they were queued.
            _pending = Task.Run(async () =>
            {
                await previous;
                // Safe keeps a failed save from breaking the chain.
                await work().Safe("Markup change not saved");
            });
        }

        private async Task<T> SaveEntity<T>(string collection, T entity)
        {
            // T must have a Guid property Id.
            var id = (Guid)typeof(T).GetProperty("Id")!.GetValue(entity)!;
            try
            {
                await _client.Put(collection, id.ToString(), entity);
            }
            catch (HttpRequestException e) when (e.StatusCode == null)
            {
                // Only a failure with no HTTP status is logged, and the entity is then still kept
                // locally. Other failures propagate, and nothing is stored.
                e.LogException("Saved locally only");
            }

            _repository.Save(id, entity);
            return entity;
        }

        private async Task DeleteEntity<T>(string collection, Guid id)
        {
            try
            {
                await _client.Delete($"api/{collection}/{id}");
            }
            catch (HttpRequestException e) when (e.StatusCode is null or System.Net.HttpStatusCode.NotFound)
            {
            }

            // The local copy is deleted when the service has none or can't be reached; other
            // failures propagate before this.
            _repository.Delete<T>(id);
        }

        /// <summary>
        /// The service's items, kept in the local store in place of those stored for the same
        /// filter; the stored ones when the service can't be reached.
        /// </summary>
        private Task<List<T>> Fetch<T>(string collection, Func<T, bool> stored, Func<T, Guid> id, params (string Field, object Value)[] filters) =>
            _repository.FetchAndStore(() => _client.GetList<T>(collection, default, filters), stored, i => id(i));

        #endregion
    }
}
