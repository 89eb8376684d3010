/*
 * Provides two attached properties. ContainerId tags any element with a Guid. SpinBehaviour, when
 * switched to true on a Canvas, starts an endless rotation of that canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LannoDor.Behaviors;

public class CanvasEx
{
	public static readonly DependencyProperty ContainerIdProperty =
		DependencyProperty.RegisterAttached("ContainerId", typeof(Guid), typeof(CanvasEx),
			new PropertyMetadata(default(Guid)));

	public static void SetContainerId(DependencyObject element, Guid value)
	{
		element.SetValue(ContainerIdProperty, value);
	}

	public static Guid GetContainerId(DependencyObject element)
	{
		return (Guid)element.GetValue(ContainerIdProperty);
	}

	/// <summary>
	/// Only a change to true on a Canvas is acted on; other elements are ignored, and no branch
	/// handles false.
	/// </summary>
	private static void OnSpinBehaviourChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
	{
		if((bool)args.NewValue)
		{
			if (element is Canvas canvas)
			{
				// Replaces any existing RenderTransform. The pivot is half the explicit Width and
				// Height, so a 40 by 40 canvas turns about (20, 20).
				canvas.RenderTransform = new RotateTransform(0, canvas.Width * 0.5, canvas.Height*0.5);

				var storyboard = new Storyboard();

				//Create animation.
				var doubleAnimation = new DoubleAnimation
				{
					From = 0,
					To = 360,
					Duration = storyboard.Duration
				};

				Storyboard.SetTarget(doubleAnimation, canvas);
				// The path targets Angle on the RotateTransform assigned above.
				Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(
				  "(UIElement.RenderTransform).(RotateTransform.Angle)"));

				// Each 1-second repeat sweeps the angle from 0 to 360, giving one full turn per
				// second with no end.
				storyboard.Duration = new Duration(TimeSpan.FromSeconds(1));
				storyboard.RepeatBehavior = RepeatBehavior.Forever;
				storyboard.Children.Add(doubleAnimation);
				storyboard.Begin();
			}
		}
    }

	public static readonly DependencyProperty SpinBehaviourProperty =
		DependencyProperty.RegisterAttached("SpinBehaviour", typeof(bool), typeof(CanvasEx),
			new PropertyMetadata(false, OnSpinBehaviourChanged));

	public static void SetSpinBehaviour(DependencyObject element, bool value)
	{
		element.SetValue(SpinBehaviourProperty, value);
	}

	public static bool GetSpinBehaviour(DependencyObject element)
	{
		return (bool)element.GetValue(SpinBehaviourProperty);
	}
}
