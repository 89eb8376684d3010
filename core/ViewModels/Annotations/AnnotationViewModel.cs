/*
 * Wraps an Annotation entity for the views: it derives geometry (bounding boxes, outline segments,
 * cloud hoops, handles) from the model's strokes, sorts the markup into kinds by AnnotationType,
 * and carries its selection and edit state. A touch edit runs BeginEdit, then ContinueEdit for
 * each move, then EndEdit. BeginEdit picks resize, rotate or move from where the touch lands, and
 * ContinueEdit rewrites the model's strokes or rotation and then calls NotifyGeometryChanged. That
 * call measures a measure again with the calibration kept by RefreshMeasure. Sizes given at scale
 * 1 are divided by the drawing-time InitialScale, while touch sizes are divided by the live Scale
 * read through the IoC-resolved IAnnotationManager.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Client.Extensions;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// A markup of the open page: its shape in annotation units (twice the viewer's layer units),
    /// style, layer, group and measure, and the editing a touch does to it.
    /// </summary>
    public class AnnotationViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Size, in annotation units at scale 1, of a count symbol and of a pin.
        /// </summary>
        public const double CountSize = 40;
        /// <summary>
        /// A pin's box is this size divided by InitialScale, reaching right and down from its first
        /// point.
        /// </summary>
        public const double PinSize = 60;
        /// <summary>
        /// Divided by Scale in ExpandedTouchBoundingBox so the margin keeps the same size on
        /// screen: at scale 2 it is 10 units.
        /// </summary>
        public const double TouchMargin = 20;

        /// <summary>
        /// Set by the platform and also preferred by BoundingBox for point shapes; MoveBy shifts it
        /// and Update clears it.
        /// </summary>
        private Rectangle _renderBoundingBox;
        private AnnotationState _state = AnnotationState.Complete;
        /// <summary>
        /// Stored by RefreshMeasure so that NotifyGeometryChanged can measure again with the same
        /// calibration after each edit.
        /// </summary>
        private Calibration _calibration;
        /// <summary>
        /// The handle index that HitHandle found at BeginEdit; -1 means no handle, and EndEdit
        /// resets it to -1.
        /// </summary>
        private int _handle = -1;
        /// <summary>
        /// The previous touch; a move applies only the delta since this point, so the steps add up
        /// across ContinueEdit calls.
        /// </summary>
        private Point _lastTouch;
        private bool _isPopupShown;
        private bool _isHiddenByFilter;

        public AnnotationViewModel(Annotation model)
        {
            Model = model;
        }

        public Annotation Model { get; private set; }

        public AnnotationService AnnotationService { get; set; }

        public LayerViewModel Layer { get; set; }

        public MeasureGroupViewModel Group { get; set; }

        /// <summary>
        /// The measure group of a measure.
        /// </summary>
        public MeasureGroupViewModel MeasureGroup => IsMeasure ? Group : null;

        public string AccountId { get; set; }

        public Guid Id => Model.Id;

        public virtual AnnotationType AnnotationType => Model.Type;

        /// <summary>
        /// The drawing context of the platform canvases it is drawn on; blank for the viewer's.
        /// </summary>
        public string AnnotationManagerContextId { get; set; }

        /// <summary>
        /// Resolved anew on each access; it is null when there is no IoC provider or nothing is
        /// registered, and Scale then falls back to 1.
        /// </summary>
        public IAnnotationManager AnnotationManager =>
            Mvx.IoCProvider?.CanResolve<IAnnotationManager>() == true ? Mvx.IoCProvider.Resolve<IAnnotationManager>() : null;

        /// <summary>
        /// Treats a null, empty or "Main" context as the viewer's own editor.
        /// </summary>
        public bool IsMainEditor => string.IsNullOrEmpty(AnnotationManagerContextId) || AnnotationManagerContextId == "Main";

        #region Shape

        public virtual Stroke[] Strokes => Model.Strokes.ToArray();

        /// <summary>
        /// Flattens every stroke in order, so points[0] is the first point of the first stroke that
        /// has points.
        /// </summary>
        private Point[] Points => Model.Strokes.SelectMany(s => s.Points).ToArray();

        public bool IsBoxShape => AnnotationType is AnnotationType.Square or AnnotationType.Circle or AnnotationType.Cloud or AnnotationType.Cross
            or AnnotationType.Ellipse or AnnotationType.Text or AnnotationType.TextBox or AnnotationType.TextNote or AnnotationType.BoundingBoxText
            or AnnotationType.Stamp or AnnotationType.Hyperlink or AnnotationType.RectangleHighLight or AnnotationType.Picture;

        public bool IsPointShape => IsCount || AnnotationType is AnnotationType.Issue or AnnotationType.Photo or AnnotationType.File
            or AnnotationType.SelectPhoto or AnnotationType.WorkflowPin or AnnotationType.Workflow;

        public virtual Rectangle BoundingBox
        {
            get
            {
                var points = Points;
                // With no points there is no box, which makes HasValidBounds false and Center the
                // origin.
                if (points.Length == 0)
                    return null;
                if (IsCount)
                {
                    // A count is a square centred on its first point; with InitialScale 2 the
                    // half-size is 40 / 2 / 2 = 10, so the box is 20 units wide.
                    var half = CountSize / InitialScale / 2;
                    return new Rectangle(points[0].Offset(-half, -half), points[0].Offset(half, half));
                }

                // The platform's render box wins once it is set; before that, a PinSize square
                // hangs right and down from the first point.
                if (IsPointShape)
                    return _renderBoundingBox ?? new Rectangle(points[0], points[0].Offset(PinSize / InitialScale, PinSize / InitialScale));
                // Every other kind is the box around all points of all strokes.
                return Rectangle.Around(points);
            }
        }

        /// <summary>
        /// The box of what is drawn, which the platform sets after drawing; the bounding box until
        /// then.
        /// </summary>
        public Rectangle RenderBoundingBox
        {
            get => _renderBoundingBox ?? BoundingBox;
            set => _renderBoundingBox = value;
        }

        public Rectangle ArrowTextBoundingBox { get; set; }

        public Rectangle WidgetBoundingBox { get; set; }

        public Rectangle RotationBoundingBox { get; set; }

        public Rectangle MoveBoundingBox { get; set; }

        /// <summary>
        /// The margin is cut to a whole number after scaling: at scale 3 it is 20 / 3, about 6.67,
        /// which becomes 6.
        /// </summary>
        public Rectangle ExpandedTouchBoundingBox => RenderBoundingBox?.Inflate((int)(TouchMargin / Scale));

        public Point TopLeftPoint => BoundingBox?.TopLeft();

        public Point BottomRightPoint => BoundingBox?.BottomRight();

        public bool CanBeDrawn => Points.Length > 0;

        /// <summary>
        /// A horizontal line with zero height still counts; only a box collapsed to a single point
        /// fails.
        /// </summary>
        public bool HasValidBounds => BoundingBox is { } box && box.Width + box.Height > 0;

        public Point GetFirstPoint() => Points.FirstOrDefault();

        /// <summary>
        /// The segments between the first stroke's points; a closed shape's last one goes back to
        /// the start.
        /// </summary>
        public IEnumerable<Line> GetLines()
        {
            // Only the first stroke is outlined; later strokes are ignored here and in
            // GetEqualArcs.
            var points = Model.Strokes.FirstOrDefault()?.Points ?? Array.Empty<Point>();
            for (var i = 1; i < points.Length; i++)
                yield return new Line(points[i - 1], points[i]);
            // The closing segment is only for area kinds with at least three points; with two
            // points it would repeat the single segment backwards.
            if (IsArea && points.Length > 2)
                yield return new Line(points[^1], points[0]);
        }

        /// <summary>
        /// The hoops of a cloud drawn along the outline, each about one cloud radius long, bulging
        /// outwards.
        /// </summary>
        public QuadraticArc[] GetEqualArcs()
        {
            var points = Model.Strokes.FirstOrDefault()?.Points ?? Array.Empty<Point>();
            if (points.Length < 3)
                return Array.Empty<QuadraticArc>();
            // The target hoop length is scaled like other sizes: Thickness 2 at InitialScale 1
            // gives 120 units, and it is never below 1.
            var hoop = Math.Max(1, 60 * Thickness / InitialScale);
            // The average of the vertices serves as an inside reference for choosing the outward
            // side of each edge.
            var (mx, my) = (points.Average(p => p.X), points.Average(p => p.Y));
            var arcs = new List<QuadraticArc>();
            for (var i = 0; i < points.Length; i++)
            {
                // The modulo pairs the last vertex with the first, so the cloud always closes.
                var (a, b) = (points[i], points[(i + 1) % points.Length]);
                var length = a.DistanceTo(b);
                // A zero-length edge is skipped because its normal would divide by zero.
                if (length == 0)
                    continue;
                // A 300-unit edge with 120-unit hoops gives 2.5, which Math.Round takes to 2 (ties
                // go to even), so each hoop is 150 units long.
                var count = Math.Max(1, (int)Math.Round(length / hoop));
                // The unit normal is the edge direction turned a quarter turn.
                var (nx, ny) = (-(b.Y - a.Y) / length, (b.X - a.X) / length);
                // If the normal points from the edge midpoint towards the vertex average, it is
                // flipped so that the hoops bulge away from the inside.
                if (((a.X + b.X) / 2 - mx) * nx + ((a.Y + b.Y) / 2 - my) * ny < 0)
                    (nx, ny) = (-nx, -ny);
                for (var k = 0; k < count; k++)
                {
                    Point At(double t) => new(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
                    var (p1, p2) = (At((double)k / count), At((double)(k + 1) / count));
                    // The control point sits half a hoop length off the chord, and a quadratic
                    // curve peaks halfway to its control point, so each hoop rises a quarter of
                    // its length.
                    var bulge = length / count / 2;
                    arcs.Add(new QuadraticArc(p1, new Point((p1.X + p2.X) / 2 + nx * bulge, (p1.Y + p2.Y) / 2 + ny * bulge), p2));
                }
            }

            return arcs.ToArray();
        }

        /// <summary>
        /// Resizes a text's box to its measured text (annotation units).
        /// </summary>
        public void UpdateBoundingBoxWithSize(float width, float height)
        {
            // A markup with no points is left unchanged.
            var origin = GetFirstPoint();
            if (origin == null)
                return;
            // The first point stays as the top-left corner; all strokes are replaced by one
            // two-point stroke reaching width and height beyond it.
            Model.Strokes = new List<Stroke> { new(new[] { origin, origin.Offset(width, height) }) };
        }

        #endregion

        #region Style

        public float Thickness => Model.Thickness;

        /// <summary>
        /// The viewer's scale when the markup was drawn.
        /// </summary>
        public float InitialScale => Model.InitialScale <= 0 ? 1 : Model.InitialScale;

        /// <summary>
        /// The viewer's current scale.
        /// </summary>
        public float Scale => AnnotationManager?.GetScale(AnnotationManagerContextId ?? "") is > 0 and var scale ? scale : 1;

        public float DocumentRotation { get; set; }

        public float Rotation => Model.Rotation;

        /// <summary>
        /// The markup's own rotation about its middle, in layer units of its element.
        /// </summary>
        public AnnotationMatrix LocalRenderMatrix =>
            Rotation == 0 || BoundingBox is not { } box ? AnnotationMatrix.Identity : AnnotationMatrix.RotationAt(Rotation, box.Width / 4d, box.Height / 4d);

        public Color Color => Color.FromHex(Model.Color);

        public LineStyle LineStyle => Model.LineStyle;

        public string Text
        {
            get => Model.Text;
            set
            {
                Model.Text = value;
                // Only Text raises a change here; the FontSize setter writes the model silently.
                RaisePropertyChanged();
            }
        }

        public float FontSize
        {
            get => Model.FontSize;
            set => Model.FontSize = value;
        }

        public TextInfo TextInfo => Model.TextInfo;

        /// <summary>
        /// An explicit TextInfo flag decides; without TextInfo, only a TextBox shows a border.
        /// </summary>
        public bool ShowBorder => Model.TextInfo?.ShowBorder ?? AnnotationType == AnnotationType.TextBox;

        public HyperlinkInfo HyperlinkInfo => Model.HyperlinkInfo;

        public bool CanNavigate => HyperlinkInfo?.TargetDocumentId != null;

        /// <summary>
        /// The first read creates the CountInfo and stores it in the model, taking the group's
        /// count type or Circle when there is no group.
        /// </summary>
        public CountInfo CountInfo => Model.CountInfo ??= new CountInfo { Type = Group?.CountType ?? CountType.Circle };

        public IEnumerable<string> Photos => Model.PhotoIds;

        public Stamp Stamp { get; set; }

        public WorkflowPinInfo WorkflowPinInfo { get; set; }

        public AccessoryOrientation AccessoryOrientation { get; set; }

        public Size HandleSpreadPadding => Size.Empty;

        /// <summary>
        /// The lookup is synchronous, wrapped in a finished task; the result is null without a
        /// service.
        /// </summary>
        public Task<string> GetStampUrl() => Task.FromResult(AnnotationService?.GetStampUrl(Stamp));

        #endregion

        #region Kinds

        public bool IsClosed => Model.IsClosed;

        public bool IsFilled => Model.IsFilled;

        public bool IsCount => AnnotationType is AnnotationType.Count or AnnotationType.AutoCount;

        public bool IsIssue => AnnotationType == AnnotationType.Issue;

        public bool IsWorkflowPin => AnnotationType == AnnotationType.WorkflowPin;

        /// <summary>
        /// Either the model's flag or one of the always-measuring kinds makes a measure.
        /// </summary>
        public bool IsMeasure => Model.IsMeasure || AnnotationType is AnnotationType.Tape or AnnotationType.Scale or AnnotationType.CountMeasure or AnnotationType.MultiMeasureLink;

        public bool IsArea => AnnotationType is AnnotationType.Polygon or AnnotationType.PolyCloud or AnnotationType.Rectangle;

        public bool IsAreaMeasure => IsMeasure && (IsArea || AnnotationType == AnnotationType.Ellipse);

        public bool IsLineMeasure => IsMeasure && AnnotationType is AnnotationType.Line or AnnotationType.PolyLine;

        public bool IsFreeLineMeasure => IsMeasure && HasPencilBehavior;

        public bool IsMeasureWithArrows => IsMeasure && AnnotationType is AnnotationType.Line or AnnotationType.PolyLine or AnnotationType.Tape;

        public bool HasPolylineBehavior => AnnotationType is AnnotationType.PolyLine or AnnotationType.Polygon or AnnotationType.PolyCloud;

        public bool HasLineBehavior => AnnotationType is AnnotationType.Line or AnnotationType.Arrow or AnnotationType.Tape or AnnotationType.Scale
            or AnnotationType.Ruler or AnnotationType.Callout;

        public bool HasPencilBehavior => AnnotationType is AnnotationType.Marker or AnnotationType.Highlighter;

        public bool HasWPFAntiJitteringBehavior => HasPencilBehavior;

        public bool HasAccessoryBehavior => AnnotationType == AnnotationType.Arrow;

        public bool HasMeasureBadges => IsMeasure;

        public bool HasFillBehavior => AnnotationType is AnnotationType.Square or AnnotationType.Circle or AnnotationType.Cloud
            or AnnotationType.Polygon or AnnotationType.PolyCloud or AnnotationType.Ellipse;

        /// <summary>
        /// An area measure is filled with its stroke colour even when IsFilled is false.
        /// </summary>
        public bool IsFilledWithStrokeColor => IsFilled || IsAreaMeasure;

        public bool HasResourceBehavior => AnnotationType is AnnotationType.Photo or AnnotationType.File or AnnotationType.SelectPhoto
            or AnnotationType.Issue or AnnotationType.WorkflowPin;

        public bool IsTextWithNote => AnnotationType == AnnotationType.Text && !string.IsNullOrWhiteSpace(TextInfo?.Description);

        public bool CanRotate => AnnotationType is AnnotationType.Text or AnnotationType.TextBox or AnnotationType.TextNote or AnnotationType.Stamp;

        public bool CanUseMoveHandle => CanRotate;

        /// <summary>
        /// Issues and workflow pins cannot be closed or copied, but only workflow pins, not issues,
        /// are also kept from deletion.
        /// </summary>
        public bool CannotBeClosed => IsIssue || IsWorkflowPin || AnnotationType.IsTakeOffAnnotation();

        public bool CannotBeCopied => IsIssue || IsWorkflowPin || AnnotationType.IsTakeOffAnnotation();

        public bool CannotBeDeleted => IsWorkflowPin || AnnotationType.IsTakeOffAnnotation();

        #endregion

        #region State

        public AnnotationState State => _state;

        /// <summary>
        /// Focused, Selected and Editing all count as selected.
        /// </summary>
        public bool IsSelected => _state is AnnotationState.Focused or AnnotationState.Selected or AnnotationState.Editing;

        public bool IsTemporary => _state == AnnotationState.Temporary;

        /// <summary>
        /// BeginEdit sets this; it is cleared only through SetModified.
        /// </summary>
        public bool Modified { get; private set; }

        public bool IsMoving { get; private set; }

        public bool IsResizing { get; private set; }

        public bool IsRotating { get; private set; }

        public bool IsPopupShown
        {
            get => _isPopupShown;
            set => SetProperty(ref _isPopupShown, value);
        }

        public bool AccessoryShown { get; set; }

        public bool IsHiddenByFilter
        {
            get => _isHiddenByFilter;
            set
            {
                // IsVisible is raised only when the flag really changes.
                if (SetProperty(ref _isHiddenByFilter, value))
                    RaisePropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// The filter hides everything, but issues and workflow pins ignore their layer's
        /// visibility, and a markup without a layer counts as visible.
        /// </summary>
        public virtual bool IsVisible => !IsHiddenByFilter && (IsIssue || IsWorkflowPin || (Layer?.IsVisible ?? true));

        /// <summary>
        /// A markup without an owner belongs to every account.
        /// </summary>
        public bool IsOwner => Model.OwnerId == null || Model.OwnerId == AccountId;

        /// <summary>
        /// Empty parts are dropped, so a markup with only a layer name shows it without the " · "
        /// separator.
        /// </summary>
        public string OwnerAndLayer => string.Join(" · ", new[] { Model.OwnerName, Layer?.Name }.Where(s => !string.IsNullOrEmpty(s)));

        public void SetModified(bool modified) => Modified = modified;

        /// <summary>
        /// Changes the state; with notify, the service updates the selection it draws.
        /// </summary>
        public void SetState(AnnotationState state, bool notify)
        {
            // The new state and IsSelected are raised before the service is told, so the service
            // reads the new state.
            _state = state;
            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(IsSelected));
            if (notify)
                AnnotationService?.OnAnnotationStateChanged(this);
        }

        public void ShowTextNotes() => AnnotationService?.ShowTextAccessory(this, null);

        #endregion

        #region Measure

        public MeasureViewModel Measure { get; private set; }

        /// <summary>
        /// With no group the measure is shown; only unit types other than metric and imperial hide
        /// it.
        /// </summary>
        public bool DisplayMeasure => Group?.DisplayUnitType is null or DisplayUnitType.Metric or DisplayUnitType.Imperial;

        /// <summary>
        /// Measures again with the page's calibration (kept for later changes of the shape).
        /// </summary>
        public void RefreshMeasure(Calibration calibration)
        {
            _calibration = calibration;
            // A markup that is not a measure gets a null Measure; with no group it is measured in
            // metric.
            Measure = IsMeasure ? new MeasureViewModel(this, calibration, Group?.DisplayUnitType ?? DisplayUnitType.Metric) : null;
            RaisePropertyChanged(nameof(Measure));
        }

        #endregion

        #region Positions

        /// <summary>
        /// Falls back to the origin when there is no box, so turning about it still works.
        /// </summary>
        private Point Center => BoundingBox?.Center() ?? new Point();

        /// <summary>
        /// Rotates about center with the usual rotation formula, turning from +X towards +Y: (10,
        /// 0) about the origin by 90 becomes (0, 10).
        /// </summary>
        private static Point Turn(Point point, Point center, double degrees)
        {
            var angle = degrees * Math.PI / 180;
            var (dx, dy) = (point.X - center.X, point.Y - center.Y);
            return new Point(center.X + dx * Math.Cos(angle) - dy * Math.Sin(angle), center.Y + dx * Math.Sin(angle) + dy * Math.Cos(angle));
        }

        /// <summary>
        /// A page point relative to the markup's unrotated top-left corner.
        /// </summary>
        public Point ToLocalPosition(Point world)
        {
            // The rotation about the box centre is undone first, then the unrotated top-left
            // corner is subtracted.
            var point = Turn(world, Center, -Rotation);
            var origin = TopLeftPoint ?? new Point();
            return new Point(point.X - origin.X, point.Y - origin.Y);
        }

        /// <summary>
        /// All four corners are converted and boxed again, so with any rotation the result can be
        /// larger than the input.
        /// </summary>
        public Rectangle ToLocalPosition(Rectangle world) =>
            Rectangle.Around(new[] { world.TopLeft(), world.BottomRight(), new Point(world.Right, world.Top), new Point(world.Left, world.Bottom) }.Select(ToLocalPosition));

        /// <summary>
        /// A box relative to the markup's top-left corner, turned with the markup, on the page.
        /// </summary>
        public Rectangle ToWorldPosition(Rectangle local)
        {
            var origin = TopLeftPoint ?? new Point();
            var corners = new[] { local.TopLeft(), local.BottomRight(), new Point(local.Right, local.Top), new Point(local.Left, local.Bottom) };
            // This is the reverse order of ToLocalPosition: offset by the top-left corner, then
            // turn about the centre.
            return Rectangle.Around(corners.Select(c => Turn(c.Offset(origin.X, origin.Y), Center, Rotation)));
        }

        public Point GetRotationHandlePoint(int offset)
        {
            var box = BoundingBox;
            // The handle sits twice the offset above the top middle and turns with the markup: an
            // offset of 15 puts it 30 units above.
            return box == null ? new Point() : Turn(new Point(box.Center().X, box.Top - offset * 2), Center, Rotation);
        }

        #endregion

        #region Editing

        /// <summary>
        /// The points a user drags to reshape it: the corners of a box, the points of a line.
        /// </summary>
        public Point[] GetHandlePoints()
        {
            // Point shapes, pencil strokes, take-off kinds and markups without a box have no
            // handles.
            if (IsPointShape || HasPencilBehavior || AnnotationType.IsTakeOffAnnotation() || BoundingBox is not { } box)
                return Array.Empty<Point>();
            // Line kinds and Rectangle use their stroke points as handles, so MoveHandle can set
            // them by the same index.
            if (HasLineBehavior || HasPolylineBehavior || AnnotationType == AnnotationType.Rectangle)
                return Model.Strokes.FirstOrDefault()?.Points ?? Array.Empty<Point>();
            // Box kinds get their corners clockwise from top-left (0 top-left, 1 top-right, 2
            // bottom-right, 3 bottom-left), and MoveHandle relies on this order.
            return new[] { box.TopLeft(), new Point(box.Right, box.Top), box.BottomRight(), new Point(box.Left, box.Bottom) };
        }

        public bool PointIsAnHandle(int index) => index < GetHandlePoints().Length;

        public bool HitTest(Point point, double tolerance)
        {
            // A markup with no points is never hit.
            if (!CanBeDrawn)
                return false;
            // A hit on the widget box always counts; the arrow text box counts only for an arrow
            // with text, since && binds tighter than ||.
            if (WidgetBoundingBox?.Contains(point) == true || ArrowTextBoundingBox?.Contains(point) == true && HasAccessoryBehavior && !string.IsNullOrEmpty(Text))
                return true;
            // The stroke's thickness is added in screen terms: tolerance 10, thickness 4 and scale
            // 2 reach 12.
            var reach = tolerance + Thickness / Scale;
            if ((HasLineBehavior || HasPencilBehavior || AnnotationType == AnnotationType.PolyLine) && !IsArea)
            {
                // A one-point stroke is hit by distance to that point; longer strokes by distance
                // to their nearest segment.
                return Model.Strokes.Any(s => s.Points.Length == 1
                    ? s.Points[0].DistanceTo(point) <= reach
                    : s.Points.Zip(s.Points.Skip(1), (a, b) => DistanceToSegment(point, a, b)).Any(d => d <= reach));
            }

            // Other kinds turn the touch back into the unrotated frame and test it against the
            // render box with the tolerance.
            var local = Turn(point, Center, -Rotation);
            return RenderBoundingBox.Contains(local, tolerance);
        }

        /// <summary>
        /// The handle under the point, or -1.
        /// </summary>
        public int HitHandle(Point point, double tolerance)
        {
            var handles = GetHandlePoints();
            for (var i = 0; i < handles.Length; i++)
            {
                // Handles are turned with the markup before the distance test, and the lowest
                // matching index wins.
                if (Turn(handles[i], Center, Rotation).DistanceTo(point) <= tolerance)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Starts moving, resizing (on a handle) or rotating (on the rotation handle) the markup.
        /// </summary>
        public void BeginEdit(Point point, double tolerance)
        {
            _lastTouch = point;
            _handle = HitHandle(point, tolerance);
            // A handle takes priority; rotation needs the touch inside the rotation box but
            // outside the move box, and anything else is a move.
            IsRotating = _handle < 0 && RotationBoundingBox?.Contains(point) == true && MoveBoundingBox?.Contains(point) != true;
            IsResizing = _handle >= 0;
            IsMoving = !IsResizing && !IsRotating;
            // The markup is marked modified at the start of any edit, even if the touch never
            // moves.
            SetModified(true);
        }

        public void ContinueEdit(Point point)
        {
            // The touch is turned back into the unrotated frame, where the handles are stored.
            if (IsResizing)
                MoveHandle(_handle, Turn(point, Center, -Rotation));
            else if (IsRotating)
                Model.Rotation = (float)((Math.Atan2(point.Y - Center.Y, point.X - Center.X) * 180 / Math.PI + 90 + 360) % 360);
            else if (IsMoving)
                MoveBy(point.X - _lastTouch.X, point.Y - _lastTouch.Y);
            // Updated after every branch, so the next move is measured from here.
            _lastTouch = point;
            NotifyGeometryChanged();
        }

        public void EndEdit()
        {
            // Modified stays set; only the gesture flags and the handle are reset.
            IsMoving = IsResizing = IsRotating = false;
            _handle = -1;
        }

        public void MoveBy(double dx, double dy)
        {
            // The stroke list is rebuilt from each stroke's Copy(dx, dy) rather than edited in
            // place.
            Model.Strokes = Model.Strokes.Select(s => s.Copy(dx, dy)).ToList();
            // The render box is shifted too, so a point shape's BoundingBox, which prefers it,
            // follows the move.
            if (_renderBoundingBox is { } box)
                _renderBoundingBox = new Rectangle(box.Left + (int)dx, box.Top + (int)dy, box.Right + (int)dx, box.Bottom + (int)dy);
        }

        public void MoveHandle(int index, Point point)
        {
            var stroke = Model.Strokes.FirstOrDefault();
            if (stroke == null)
                return;
            // For line kinds the point is replaced in place in the first stroke; an index past its
            // end is ignored.
            if (HasLineBehavior || HasPolylineBehavior)
            {
                if (index < stroke.Points.Length)
                    stroke.Points[index] = point;
                return;
            }

            var box = BoundingBox;
            // The opposite corner stays where it is.
            var corners = new[] { box.TopLeft(), new Point(box.Right, box.Top), box.BottomRight(), new Point(box.Left, box.Bottom) };
            // The handle's corner moves to the touch, and the corner two places on stays fixed:
            // dragging handle 0 (top-left) keeps corner 2 (bottom-right).
            SetCorners(corners[(index + 2) % 4], point);
        }

        /// <summary>
        /// Reshapes a box-like markup between two opposite corners.
        /// </summary>
        public void SetCorners(Point a, Point b)
        {
            // Min and max let the two corners come in any order.
            var (left, top, right, bottom) = (Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
            // Rectangle gets four corners clockwise from top-left; a check mark gets a 3 x 3 grid
            // (0, 50, 100 across a box from 0 to 100); line kinds keep a and b unsorted, so their
            // direction survives; other kinds get a sorted top-left and bottom-right pair.
            Point[] points = AnnotationType switch
            {
                AnnotationType.Rectangle => new[] { new Point(left, top), new Point(right, top), new Point(right, bottom), new Point(left, bottom) },
                // A 3 x 3 grid, row by row: the check mark picks three of them by page rotation.
                AnnotationType.Checkmark => Enumerable.Range(0, 9).Select(i => new Point(left + (right - left) * (i % 3) / 2, top + (bottom - top) * (i / 3) / 2)).ToArray(),
                _ when HasLineBehavior => new[] { a, b },
                _ => new[] { new Point(left, top), new Point(right, bottom) }
            };
            // The markup is left with exactly one stroke.
            Model.Strokes = new List<Stroke> { new(points) };
        }

        /// <summary>
        /// Tells the views and the measure that the shape changed.
        /// </summary>
        public void NotifyGeometryChanged()
        {
            // Only measures are measured again, with the calibration last passed to
            // RefreshMeasure.
            if (IsMeasure)
                RefreshMeasure(_calibration);
            RaisePropertyChanged(nameof(BoundingBox));
        }

        /// <summary>
        /// Takes a saved state of the markup (undo, redo, or the service's copy).
        /// </summary>
        public void Update(Annotation model)
        {
            Model = model;
            // The old render box belongs to the old shape, so it is dropped until the platform
            // draws again.
            _renderBoundingBox = null;
            NotifyGeometryChanged();
            // Raised after re-measuring, so views read the new measure as well.
            RaiseAllPropertiesChanged();
        }

        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            var (dx, dy) = (b.X - a.X, b.Y - a.Y);
            var lengthSquared = dx * dx + dy * dy;
            // The projection of p onto the segment is clamped to the ends; a zero-length segment
            // measures to a. For a (0, 0), b (10, 0) and p (15, 5), t is 1.5 clamped to 1, giving
            // a distance of √50, about 7.07.
            var t = lengthSquared == 0 ? 0 : Math.Clamp(((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared, 0, 1);
            return p.DistanceTo(new Point(a.X + t * dx, a.Y + t * dy));
        }

        #endregion
    }
}
