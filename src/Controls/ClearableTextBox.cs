/*
 * Extends TextBox with a bindable FocusOnClear flag, which defaults to true and is read or set
 * through the dependency property system.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Controls;

internal class ClearableTextBox : TextBox
{
    public static readonly DependencyProperty FocusOnClearProperty = DependencyProperty.Register(nameof(FocusOnClear),
        typeof(bool), typeof(ClearableTextBox), new PropertyMetadata(true));

    public bool FocusOnClear
    {
        get => (bool)GetValue(FocusOnClearProperty);
        set => SetValue(FocusOnClearProperty, value);
    }
}
