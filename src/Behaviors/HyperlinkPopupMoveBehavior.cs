/*
 * Lets the user drag the attached element by mouse or touch, moving it through its
 * RenderTransform. The movement stays within bounds set by its nearest parent Grid and by
 * BoundaryOffsets. Mouse drags follow the pointer relative to that Grid between button down and
 * button up. Touch drags go through WPF manipulation, with the main window as the container. Both
 * paths pass a per-event distance to TranslateControl, which clamps it and applies it. The
 * returned disposable removes every handler and turns manipulation off.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MvvmCross;
using MvvmCross.Platforms.Wpf.Presenters;
using LannoDor.Extensions;

namespace LannoDor.Behaviors
{
  public class HyperlinkPopupMoveBehavior : AutoDisposeBehavior<FrameworkElement>
  {
    public static readonly DependencyProperty BoundaryOffsetsProperty =
      DependencyProperty.Register(
        "BoundaryOffsets",
        typeof(Thickness),
        typeof(HyperlinkPopupMoveBehavior),
        new PropertyMetadata(default(Thickness)));

    /// <summary>
    /// Set only while the left button is held down; null means no mouse drag is in progress.
    /// </summary>
    private Point? _lastPosition;
    private FrameworkElement _window = null;
    private WpfViewPresenter _presenter = null;

    public Thickness BoundaryOffsets
    {
      get => (Thickness)GetValue(BoundaryOffsetsProperty);
      set => SetValue(BoundaryOffsetsProperty, value);
    }

    public override IDisposable StartAttach()
    {
      AssociatedObject.IsManipulationEnabled = true;

      AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
      AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;
      AssociatedObject.MouseMove += AssociatedObject_MouseMove;
      AssociatedObject.ManipulationStarting += AssociatedObject_ManipulationStarting;
      AssociatedObject.ManipulationDelta += AssociatedObject_ManipulationDelta;
      AssociatedObject.ManipulationCompleted += AssociatedObject_ManipulationCompleted;
      AssociatedObject.TouchDown += AssociatedObject_TouchDown;

      _window = Application.Current.MainWindow;
      _presenter = Mvx.IoCProvider.Resolve<IMvxWpfViewPresenter>() as WpfViewPresenter;

      return Disposable.Create(() =>
      {
        _presenter = null;
        AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
        AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;
        AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
        AssociatedObject.TouchDown -= AssociatedObject_TouchDown;
        AssociatedObject.ManipulationStarting -= AssociatedObject_ManipulationStarting;
        AssociatedObject.ManipulationDelta -= AssociatedObject_ManipulationDelta;
        AssociatedObject.ManipulationCompleted -= AssociatedObject_ManipulationCompleted;
        AssociatedObject.IsManipulationEnabled = false;
      });
    }

    private FrameworkElement? GetParent()
    {
      // The parent is looked up on every call rather than cached, so it follows changes in the
      // visual tree.
      return AssociatedObject.FindParentControl<Grid>();
    }

    private void AssociatedObject_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
    {
      AssociatedObject.ReleaseAllTouchCaptures();
    }

    private void AssociatedObject_ManipulationDelta(object? sender, ManipulationDeltaEventArgs e)
    {
      var distanceX = e.DeltaManipulation.Translation.X;
      var distanceY = e.DeltaManipulation.Translation.Y;

      TranslateControl(distanceX, distanceY);
    }

    private void AssociatedObject_ManipulationStarting(object? sender, ManipulationStartingEventArgs e)
    {
      // Deltas are measured in main window coordinates, and only translation is reported: no scale
      // or rotation.
      e.ManipulationContainer = _window;
      e.Mode = ManipulationModes.Translate;
    }

    private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      _lastPosition = e.GetPosition(GetParent());
      // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving even when the pointer
      // leaves the element.
      AssociatedObject.CaptureMouse();
    }

    private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      _lastPosition = null;
      AssociatedObject.ReleaseMouseCapture();
    }

    private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
    {
      if (!_lastPosition.HasValue)
      {
        return;
      }

      FrameworkElement? element = GetParent();

      // Example: the last position is (100, 50) and the new one is (112, 47). The element moves 12
      // right and 3 up, and (112, 47) becomes the reference for the next move.
      var position = e.GetPosition(element);
      var distanceX = position.X - _lastPosition.Value.X;
      var distanceY = position.Y - _lastPosition.Value.Y;

      TranslateControl(distanceX, distanceY);

      _lastPosition = position;
      e.Handled = true;
    }

    private void AssociatedObject_TouchDown(object? s, TouchEventArgs e)
    {
      e.Handled = true;
      AssociatedObject.CaptureTouch(e.TouchDevice);
    }

    private void TranslateControl(double distanceX, double distanceY)
    {
      // The current offset comes from the existing transform's matrix; with no transform, the
      // identity matrix means an offset of 0.
      var matrix = AssociatedObject.RenderTransform?.Value ?? Matrix.Identity;
      var parent = GetParent();
      var boundaries = BoundaryOffsets;

      // Horizontally, the element may overhang each edge by half its width plus the matching
      // offset. Example: parent 400 wide, element 100 wide, offsets zero gives leftX -50 and
      // rightX 450. At OffsetX 300, a move of 80 gives newRight 480. The move is therefore cut to
      // 450 - 400 = 50, and the element ends at offset 350.
      var rightX = parent.ActualWidth + boundaries.Right + AssociatedObject.ActualWidth / 2;
      var leftX = boundaries.Left - (AssociatedObject.ActualWidth / 2);
      var newLeft = matrix.OffsetX + distanceX;
      var newRight = matrix.OffsetX + distanceX + AssociatedObject.ActualWidth;

      var actualDistanceX = distanceX;
      // Only one side is clamped per move; if the element is wider than the allowed band, the left
      // bound takes priority.
      if (newLeft < leftX)
      {
        actualDistanceX = leftX - matrix.OffsetX;
      }
      else if (newRight > rightX)
      {
        actualDistanceX = rightX - (matrix.OffsetX + AssociatedObject.ActualWidth);
      }

      var bottomY = parent.ActualHeight + boundaries.Bottom + (AssociatedObject.ActualHeight / 2);
      // Unlike the sides and the bottom, the top allows no half-size overhang: the element cannot
      // move above BoundaryOffsets.Top.
      var topY = boundaries.Top;
      var newTop = matrix.OffsetY + distanceY;
      var newBottom = matrix.OffsetY + distanceY + AssociatedObject.ActualHeight;

      var actualDistanceY = distanceY;
      if (newTop < topY)
      {
        actualDistanceY = topY - matrix.OffsetY;
      }
      else if (newBottom > bottomY)
      {
        actualDistanceY = bottomY - (matrix.OffsetY + AssociatedObject.ActualHeight);
      }

      // The translation is added to the existing matrix, so any other part of that matrix is kept.
      // The result is wrapped in a new MatrixTransform each time.
      matrix.Translate(actualDistanceX, actualDistanceY);
      AssociatedObject.RenderTransform = new MatrixTransform(matrix);
    }
  }
}
