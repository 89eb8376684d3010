using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace LannoDor.Extensions;

public static class VisualTreeExtensions
{
    private const string PopupContainerName = "Popup";

    /// <summary>
    /// Depth-first search of the descendants for a T with the given Name; a null or empty name
    /// matches any T. Returns null when nothing matches.
    /// </summary>
    public static T FindChildControl<T>(this DependencyObject root, string name = null) where T : DependencyObject =>
        root == null
            ? null
            : Descendants(root).OfType<T>().FirstOrDefault(child => string.IsNullOrEmpty(name) || (child as FrameworkElement)?.Name == name);

    /// <summary>
    /// Nearest ancestor (the element itself excluded) of type T with the given Name; a null or
    /// empty name matches any T.
    /// </summary>
    public static T FindParentControl<T>(this DependencyObject element, string name = null) where T : DependencyObject
    {
        var parent = GetParent(element);
        while (parent != null && !(parent is T && (string.IsNullOrEmpty(name) || (parent as FrameworkElement)?.Name == name)))
        {
            parent = GetParent(parent);
        }

        return parent as T;
    }

    /// <summary>
    /// The element named "Popup": the view itself or one of its named children; null when the
    /// view has none.
    /// </summary>
    public static FrameworkElement GetPopupContainer(this UserControl view) =>
        view.Name == PopupContainerName ? view : view.FindName(PopupContainerName) as FrameworkElement;

    public static void ChangeFocusableForElements<T>(this FrameworkElement root, bool isFocusable) where T : UIElement
    {
        foreach (var element in Descendants(root).OfType<T>())
        {
            element.Focusable = isFocusable;
        }
    }

    /// <summary>
    /// Focuses the element the view names as FocusManager.FocusedElement, else its first tab stop.
    /// </summary>
    public static void AutoFocus(this FrameworkElement view)
    {
        if (FocusManager.GetFocusedElement(view) is { } initialElement)
            initialElement.Focus();
        else
            view.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
    }

    private static IEnumerable<DependencyObject> Descendants(DependencyObject root)
    {
        foreach (var child in GetChildren(root))
        {
            yield return child;
            foreach (var descendant in Descendants(child))
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// Visual children; an element that has none yet (not laid out, e.g. the main window while
    /// the presenter is built) gives its logical children instead.
    /// </summary>
    private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
    {
        var count = parent is Visual or Visual3D ? VisualTreeHelper.GetChildrenCount(parent) : 0;
        return count > 0
            ? Enumerable.Range(0, count).Select(i => VisualTreeHelper.GetChild(parent, i))
            : LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
    }

    private static DependencyObject GetParent(DependencyObject element) =>
        (element is Visual or Visual3D ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
}
