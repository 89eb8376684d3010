/*
 * In a 32-bit process, collapses the attached element whenever its visibility changes. In a 64-bit
 * process it does nothing.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace LannoDor.Behaviors
{
  public class HideOn32BitsBehavior : Behavior<FrameworkElement>
  {
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
      AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
    }

    private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // This runs on every visibility change, so making the element visible again in a 32-bit
      // process collapses it again.
      if (!Environment.Is64BitProcess)
      {
        AssociatedObject.Visibility = Visibility.Collapsed;
      }
    }
  }
}
