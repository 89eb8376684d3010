/*
 * Draws a circular progress ring from a control template: it looks up a canvas and two named
 * paths, moves each path's starting point to the top centre inset by half the stroke thickness,
 * and computes the arc end point and the large-arc flag from ProgressPercent. The computed values
 * are exposed as read-only dependency properties. They are recalculated when the control loads and
 * whenever StrokeThickness or ProgressPercent changes. ProgressPercent is a fraction, so 0.5 means
 * half the circle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LannoDor.Extensions;

namespace LannoDor.Controls;

public class CircleProgressView : Control
{
    /// <summary>
    /// Template part names used to find the two paths in OnApplyTemplate.
    /// </summary>
    public const string FullPath = "fullPath";
    public const string ProgressPath = "progressPath";

    public static readonly DependencyProperty StrokeThicknessProperty =
        DependencyProperty.Register(nameof(StrokeThickness),
            typeof(double),
            typeof(CircleProgressView),
            new PropertyMetadata(4.0, OnStrokeThicknessChanged)
        );

    public static readonly DependencyProperty ProgressPercentProperty =
        DependencyProperty.Register(nameof(ProgressPercent),
            typeof(double),
            typeof(CircleProgressView),
            new PropertyMetadata(0.0, OnProgressChanged)
        );

    /// <summary>
    /// Read-only registrations: only this class can set the value, through its key, while outside
    /// code can only read it.
    /// </summary>
    public static readonly DependencyPropertyKey ArcSegmentIsLargeArcProperty =
        DependencyProperty.RegisterReadOnly(nameof(ArcSegmentIsLargeArc),
            typeof(bool),
            typeof(CircleProgressView),
            new PropertyMetadata(false)
        );

    public static readonly DependencyPropertyKey ArcSegmentEndPointProperty =
        DependencyProperty.RegisterReadOnly(nameof(ArcSegmentEndPoint),
            typeof(Point),
            typeof(CircleProgressView),
            new PropertyMetadata(new Point(12, 2))
        );

    private Canvas _canvas;
    private Path _fullPath;
    private Path _progressPath;

    static CircleProgressView()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(CircleProgressView),
            new FrameworkPropertyMetadata(typeof(CircleProgressView)));
    }

    public double ProgressPercent
    {
        get => (double)GetValue(ProgressPercentProperty);
        set => SetValue(ProgressPercentProperty, value);
    }

    public double StrokeThickness
    {
        get => (double)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    public bool ArcSegmentIsLargeArc
    {
        get => (bool)GetValue(ArcSegmentIsLargeArcProperty.DependencyProperty);
        private set => SetValue(ArcSegmentIsLargeArcProperty, value);
    }

    public Point ArcSegmentEndPoint
    {
        get => (Point)GetValue(ArcSegmentEndPointProperty.DependencyProperty);
        private set => SetValue(ArcSegmentEndPointProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _canvas = this.FindChildControl<Canvas>("");
        _fullPath = this.FindChildControl<Path>(FullPath);
        _progressPath = this.FindChildControl<Path>(ProgressPath);

        // The geometry is first adjusted on Loaded, after the template parts have been found.
        Loaded += (sender, args) =>
        {
            ApplyStrokeThicknessOffset(_canvas, _fullPath);
            ApplyStrokeThicknessOffset(_canvas, _progressPath);

            UpdateProgressArc(_canvas, _progressPath, ProgressPercent);
        };
    }

    /// <summary>
    /// Before the template is applied the fields are null; ApplyStrokeThicknessOffset then returns
    /// on the null path and UpdateProgressArc on the null canvas.
    /// </summary>
    private static void OnStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var view = (CircleProgressView)d;
        view.ApplyStrokeThicknessOffset(view._canvas, view._fullPath);
        view.ApplyStrokeThicknessOffset(view._canvas, view._progressPath);

        view.UpdateProgressArc(view._canvas, view._progressPath, view.ProgressPercent);
    }

    private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var view = (CircleProgressView)d;
        view.UpdateProgressArc(view._canvas, view._progressPath, view.ProgressPercent);
    }

    private void ApplyStrokeThicknessOffset(Canvas canvas, Path path)
    {
        // Proceeds only for a non-null path whose Data is a PathGeometry with a non-null Figures
        // collection.
        if (path?.Data is not PathGeometry { Figures: { } } geometry)
        {
            return;
        }

        var arc = geometry.Figures.FirstOrDefault();

        if (arc is not null)
        {
            // The first figure is cloned and given a new start point, and Data is replaced by a
            // geometry holding only that clone. With a canvas 24 wide and stroke 4, the start
            // point is (12, 2).
            var newArc = arc.Clone();
            newArc.StartPoint = new Point(canvas.Width * 0.5, StrokeThickness * 0.5);

            path.Data = new PathGeometry(new[]
            {
                newArc
            });
        }
    }

    private void UpdateProgressArc(Canvas canvas, Path path, double percent)
    {
        if (canvas is null)
        {
            return;
        }

        var startPoint = new Point(canvas.Width * 0.5, StrokeThickness * 0.5);
        // The angle is capped just under 360 degrees, so at 100% or more the end point stops just
        // short of the start point.
        var ratio = Math.Min(0.99999, percent) * 360;

        var matrix = Matrix.Identity;
        // Rotates the start point about the canvas centre. With a 24x24 canvas, stroke 4 and
        // percent 0.25, the angle is 90 and (12, 2) maps to (22, 12), the rightmost point of the
        // ring.
        matrix.RotateAtPrepend(ratio, canvas.Width * 0.5, canvas.Height * 0.5);

        var endPoint = matrix.Transform(startPoint);
        ArcSegmentEndPoint = endPoint;

        // Past half the circle the arc sweeps more than 180 degrees, so the large-arc form is
        // needed.
        ArcSegmentIsLargeArc = percent >= 0.5;
    }
}
