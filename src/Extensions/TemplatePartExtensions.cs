using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace LannoDor.Extensions
{
    public static class TemplatePartExtensions
    {
        /// <summary>
        /// The template part found, or an exception naming the part the template lacks.
        /// </summary>
        public static T ValidateNotNull<T>(this T value, string partName) where T : class =>
            value ?? throw new InvalidOperationException($"The control template has no part named {partName}.");

        /// <summary>
        /// The object named in the control's template, or the behavior of type T attached to the
        /// element of that name; null when there is none.
        /// </summary>
        public static T FindTemplate<T>(this Control control, string name) where T : class
        {
            var part = control.Template?.FindName(name, control);
            return part as T ?? (part is DependencyObject element ? Interaction.GetBehaviors(element).OfType<T>().FirstOrDefault() : null);
        }
    }
}
