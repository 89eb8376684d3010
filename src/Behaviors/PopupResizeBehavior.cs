/*
 * Resizes the enclosing MvxWpfView when the user drags the attached element with the mouse or by
 * touch. A mouse press records the pointer position relative to that view and captures the mouse.
 * Each move then adds the change since the last position to the view's Width and Height, until the
 * button is released. Touch goes through manipulation events instead, and their translation deltas
 * are used directly. ResizeControl applies a change only when the result stays above MinWidth or
 * MinHeight.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using LannoDor.Extensions;
using LannoDor.MouseHelpers;
using MvvmCross.Platforms.Wpf.Views;

namespace LannoDor.Behaviors
{
	public class PopupResizeBehavior : AutoDisposeBehavior<FrameworkElement>
    {
		public static readonly DependencyProperty MinHeightProperty =
		   DependencyProperty.Register(nameof(MinHeight), typeof(double), typeof(PopupResizeBehavior), new PropertyMetadata(400.0));

		public static readonly DependencyProperty MinWidthProperty =
			DependencyProperty.Register(nameof(MinWidth), typeof(double), typeof(PopupResizeBehavior), new PropertyMetadata(400.0));

		private MvxWpfView _hyperlinkPopup;
		/// <summary>
		/// Last pointer position in the popup's coordinates. It is non-null only between a press or
		/// touch-down and the matching release or manipulation end, and that is what gates resizing
		/// in MouseMove.
		/// </summary>
		private Point? _lastPosition;

		public double MinHeight
		{
			get { return (double)GetValue(MinHeightProperty); }
			set { SetValue(MinHeightProperty, value); }
		}

		public double MinWidth
		{
			get { return (double)GetValue(MinWidthProperty); }
			set { SetValue(MinWidthProperty, value); }
		}

		public override IDisposable StartAttach()
		{
			AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
			AssociatedObject.MouseLeftButtonUp += AssociatedObject_MouseLeftButtonUp;

			AssociatedObject.MouseMove += AssociatedObject_MouseMove;

			AssociatedObject.TouchDown += AssociatedObject_TouchDown;
			AssociatedObject.ManipulationStarting += AssociatedObject_ManipulationStarting;
			AssociatedObject.ManipulationDelta += AssociatedObject_ManipulationDelta;
			AssociatedObject.ManipulationCompleted += AssociatedObject_ManipulationCompleted;

			AssociatedObject.Loaded += AssociatedObject_Loaded;

			return Disposable.Create(() =>
			{
				AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
				AssociatedObject.MouseLeftButtonUp -= AssociatedObject_MouseLeftButtonUp;

				AssociatedObject.MouseMove -= AssociatedObject_MouseMove;

				AssociatedObject.TouchDown -= AssociatedObject_TouchDown;
				AssociatedObject.ManipulationStarting -= AssociatedObject_ManipulationStarting;
				AssociatedObject.ManipulationDelta -= AssociatedObject_ManipulationDelta;
				AssociatedObject.ManipulationCompleted -= AssociatedObject_ManipulationCompleted;

				AssociatedObject.Loaded -= AssociatedObject_Loaded;
			});
		}

		private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
		{
			_lastPosition = args.GetPosition(_hyperlinkPopup);
			// Capture keeps MouseMove and MouseLeftButtonUp coming to this element while the
			// pointer is outside it during the drag.
			AssociatedObject.CaptureMouse();
            args.Handled = true;
		}

		private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs args)
		{
			_lastPosition = null;
            AssociatedObject.ReleaseMouseCapture();
			args.Handled = true;
		}

		private void AssociatedObject_MouseMove(object sender, MouseEventArgs args)
		{
			if (_lastPosition.HasValue)
			{
				var window = Application.Current.MainWindow;

				var mousePosition = args.GetPosition(window);

				// Moves within 20 pixels of the main window's right or bottom edge are swallowed
				// without resizing or updating _lastPosition; in a window 1000 wide, a pointer at
				// X 985 is ignored.
				if (mousePosition.X > window.ActualWidth - 20)
				{
					args.Handled = true;
					return;
				}

				if (mousePosition.Y > window.ActualHeight - 20)
				{
					args.Handled = true;
					return;
				}

				var position = args.GetPosition(_hyperlinkPopup);

				var distanceX = position.X - _lastPosition.Value.X;
				var distanceY = position.Y - _lastPosition.Value.Y;

				ResizeControl(distanceX, distanceY);

				// Storing the new point means each move adds only its own increment: moves of 10
				// and then 12 pixels add 10 and then 12, not 10 and then 22.
				_lastPosition = position;
			}

			args.Handled = true;
		}

		private void AssociatedObject_TouchDown(object sender, TouchEventArgs args)
		{
			_lastPosition = args.GetTouchPoint(_hyperlinkPopup).Position;

			args.Handled = true;

			AssociatedObject.CaptureTouch(args.TouchDevice);
		}

		private void AssociatedObject_ManipulationCompleted(object sender, ManipulationCompletedEventArgs args)
		{
			_lastPosition = null;
			AssociatedObject.ReleaseAllTouchCaptures();

			args.Handled = true;
		}

		private void AssociatedObject_ManipulationDelta(object sender, ManipulationDeltaEventArgs args)
		{
			double x = args.DeltaManipulation.Translation.X;
			double y = args.DeltaManipulation.Translation.Y;

			ResizeControl(x, y);

			args.Handled = true;
		}

		private void AssociatedObject_ManipulationStarting(object sender, ManipulationStartingEventArgs args)
		{
			// With the popup as container, translation deltas arrive in its coordinates, which
			// matches what the mouse path measures.
			args.ManipulationContainer = _hyperlinkPopup;
			args.Mode = ManipulationModes.Translate;

			args.Handled = true;
		}

		private void AssociatedObject_Loaded(object sender, RoutedEventArgs args)
		{
			// ResizeControl repeats the lookup, without the name argument, if none was found here.
			_hyperlinkPopup = AssociatedObject.FindParentControl<MvxWpfView>("Popup");
		}

		private void ResizeControl(double distanceX, double distanceY)
		{
			if (_hyperlinkPopup == null)
			{
				_hyperlinkPopup = AssociatedObject.FindParentControl<MvxWpfView>();
			}

			// A step that would end at or below the minimum is skipped, not clamped: at Width 410
			// and MinWidth 400, a change of -15 leaves 410. With a NaN Width or Height the
			// comparison is false and nothing changes.
			if (_hyperlinkPopup.Width + distanceX > MinWidth)
			{
				_hyperlinkPopup.Width += distanceX;
			}

			if (_hyperlinkPopup.Height + distanceY > MinHeight)
			{
				_hyperlinkPopup.Height += distanceY;
			}
		}
	}
}
