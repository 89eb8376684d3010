/*
 * Applies an attached Background brush to a ComboBox's inner border rather than to the ComboBox
 * itself. The target is the border named "templateRoot" inside the template part "toggleButton".
 * If the value changes before the box is loaded, those parts cannot be found yet. In that case a
 * Loaded handler reads the current value back and applies it once loading finishes. Once the box
 * is loaded, a change is applied immediately.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using LannoDor.Extensions;

namespace LannoDor.Behaviors
{
  public static class ComboBoxEx
  {
    public static readonly DependencyProperty BackgroundProperty =
      DependencyProperty.RegisterAttached(
        "Background",
        typeof(Brush),
        typeof(ComboBoxEx),
        new PropertyMetadata(default(Brush?), OnBackgroundChanged));

    private static void OnBackgroundChanged(
      DependencyObject sender,
      DependencyPropertyChangedEventArgs args)
    {
      // A null value changes nothing, so a brush applied earlier stays on the border.
      Brush? newBrush = args.NewValue as Brush;
      if (newBrush is null)
      {
        return;
      }

      ComboBox? comboBox = sender as ComboBox;
      if (comboBox is null)
      {
        return;
      }

      if (!comboBox.IsLoaded)
      {
        comboBox.Loaded += ComboboxOnLoaded;
      }
      else
      {
        SetBackgroundOnSubElement(comboBox, newBrush);
      }
    }

    private static void SetBackgroundOnSubElement(ComboBox box, Brush brush)
    {
      // If either named part is missing, for example under a different template, the call does
      // nothing.
      ToggleButton? button = box.FindChildControl<ToggleButton>("toggleButton");
      Border? border = button?.FindChildControl<Border>("templateRoot");

      if (border is null)
      {
        return;
      }

      border.Background = brush;
    }

    private static void ComboboxOnLoaded(
      object sender,
      RoutedEventArgs routedEventArgs)
    {
      ComboBox comboBox = (ComboBox)sender;
      // The value is read again here rather than captured when it was set, so the latest brush set
      // before loading is the one applied. The handler detaches itself on both paths so that it
      // runs only once.
      var background = GetBackground(comboBox);
      if (background is null)
      {
        comboBox.Loaded -= ComboboxOnLoaded;
        return;
      }

      SetBackgroundOnSubElement(comboBox, background);
      comboBox.Loaded -= ComboboxOnLoaded;
    }

    public static void SetBackground(ComboBox element, Brush value)
    {
      element.SetValue(BackgroundProperty, value);
    }

    public static Brush? GetBackground(ComboBox element)
    {
      return (Brush?)element.GetValue(BackgroundProperty);
    }
  }
}
