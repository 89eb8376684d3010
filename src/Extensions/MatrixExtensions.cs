using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LannoDor.Extensions;

public static class MatrixExtensions
{
    /// <summary>
    /// The element's render transform as a MatrixTransform; one is created and set when it has
    /// another kind or none, keeping its current value.
    /// </summary>
    public static MatrixTransform GetMatrixTransform(this UIElement element)
    {
        if (element.RenderTransform is MatrixTransform transform && !transform.IsFrozen)
        {
            return transform;
        }

        transform = new MatrixTransform(element.RenderTransform?.Value ?? Matrix.Identity);
        element.RenderTransform = transform;
        return transform;
    }

    public static Matrix GetMatrix(this UIElement element) => element.RenderTransform?.Value ?? Matrix.Identity;

    /// <summary>
    /// Sets the matrix on the element's MatrixTransform itself. A finished animation that still
    /// holds its value is removed first, keeping that value; the factory may start a new one.
    /// </summary>
    public static void ApplyMatrix(this UIElement element, Func<Matrix> matrix)
    {
        var transform = element.GetMatrixTransform();
        var current = transform.Value;
        transform.BeginAnimation(MatrixTransform.MatrixProperty, null);
        transform.Matrix = current;
        transform.Matrix = matrix();
    }

    public static void AppendMatrix(this UIElement element, Func<Matrix, Matrix> update) =>
        element.ApplyMatrix(() => update(element.GetMatrix()));

    /// <summary>
    /// The horizontal scale, whatever the rotation.
    /// </summary>
    public static double GetScaleX(this Matrix matrix) => Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12);

    /// <summary>
    /// The element's rectangle in its parent canvas (or layout slot), before render transforms.
    /// </summary>
    public static Rect GetBoundsActual(this FrameworkElement element)
    {
        var left = Canvas.GetLeft(element);
        var top = Canvas.GetTop(element);
        var offset = VisualTreeHelper.GetOffset(element);
        return new Rect(double.IsNaN(left) ? offset.X : left, double.IsNaN(top) ? offset.Y : top, element.ActualWidth, element.ActualHeight);
    }
}
