/*
 * Lets the user pick a colour by pressing and dragging on a colour wheel. A press near the wheel
 * captures the mouse, and each move while captured turns the position into a radius-scaled point
 * for CustomColorViewModel.SetWheelPoint. Releasing the button or losing capture for any reason
 * ends the drag.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;
using LannoDor.Controls;
using LannoDor.Core.Models;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Behaviors;

public class ColorWheelDragBehavior : Behavior<FrameworkElement>
{
	protected override void OnAttached()
	{
		base.OnAttached();

		AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
		AssociatedObject.MouseMove += OnMouseMove;
		AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
		AssociatedObject.LostMouseCapture += OnLostMouseCapture;
	}

	protected override void OnDetaching()
	{
		AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
		AssociatedObject.MouseMove -= OnMouseMove;
		AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
		AssociatedObject.LostMouseCapture -= OnLostMouseCapture;

		base.OnDetaching();
	}

	private bool IsDragging
	{
		get;
		set;
	}

	private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		// The reach factor grows as the wheel shrinks: radius 90 gives (90 + 9) / 90 = 1.1, and
		// radius 45 gives 1.2.
		if (!TryGetWheelPoint(e.GetPosition(AssociatedObject), out WheelPoint point, out double radius) ||
			!ColorWheel.IsWithinReach(point, (radius + 9d) / radius))
		{
			return;
		}

		// The drag begins only if mouse capture succeeded.
		IsDragging = AssociatedObject.CaptureMouse();
		SetWheelPoint(point);
		e.Handled = true;
	}

	private void OnMouseMove(object sender, MouseEventArgs e)
	{
		// Moves are not checked against reach, so positions beyond the rim pass through scaled
		// beyond 1.
		if (IsDragging && TryGetWheelPoint(e.GetPosition(AssociatedObject), out WheelPoint point, out _))
		{
			SetWheelPoint(point);
		}
	}

	private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (IsDragging)
		{
			AssociatedObject.ReleaseMouseCapture();
			e.Handled = true;
		}
	}

	private void OnLostMouseCapture(object sender, MouseEventArgs e)
	{
		// Clearing the flag here, not in the button-up handler, also covers capture taken away by
		// another element or window.
		IsDragging = false;
	}

	private bool TryGetWheelPoint(Point position, out WheelPoint point, out double radius)
	{
		var size = new Size(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
		Point center = ColorWheelView.GetCenter(size);
		radius = ColorWheelView.GetRadius(size);
		// Coordinates are offsets from the centre divided by the radius: with radius 100, a point
		// 50 px right of centre gives X = 0.5. A zero radius, as before layout, returns false with
		// no usable point.
		point = radius <= 0d
			? default
			: new WheelPoint((position.X - center.X) / radius, (position.Y - center.Y) / radius);
		return radius > 0d;
	}

	private void SetWheelPoint(WheelPoint point)
	{
		if (AssociatedObject.DataContext is CustomColorViewModel viewModel)
		{
			viewModel.SetWheelPoint(point.X, point.Y);
		}
	}
}
