using System;

namespace LannoDor.Extensions
{
    public static class TemplatePartExtensions
    {
        /// <summary>
        /// The template part found, or an exception naming the part the template lacks.
        /// </summary>
        public static T ValidateNotNull<T>(this T value, string partName) where T : class =>
            value ?? throw new InvalidOperationException($"The control template has no part named {partName}.");
    }
}
