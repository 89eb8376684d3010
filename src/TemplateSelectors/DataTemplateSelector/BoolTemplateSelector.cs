/*
 * Chooses between two templates from a boxed bool.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class BoolTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate PositiveTemplate { get; set; }
        public DataTemplate NegativeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a boxed bool, null included, counts as false and so gets
            // NegativeTemplate.
            bool flag = item as bool? ?? false;
            if (!flag)
            {
                return NegativeTemplate;
            }

            return PositiveTemplate;
        }
    }
}
