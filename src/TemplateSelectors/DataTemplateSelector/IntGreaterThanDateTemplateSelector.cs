/*
 * Splits integer values at a threshold set from XAML: values strictly above GreaterThanValue get
 * one template and all other values get the other.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class IntGreaterThanDateTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate GreaterThanTemplate { get; set; }
        public DataTemplate EqualOrLowerThanTemplate { get; set; }

        public int GreaterThanValue { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Non-int items get null. With GreaterThanValue 3, the value 3 gets
            // EqualOrLowerThanTemplate and the value 4 gets GreaterThanTemplate.
            var number = item as int?;
            if (!number.HasValue)
            {
                return null;
            }

            return number > GreaterThanValue ? GreaterThanTemplate : EqualOrLowerThanTemplate;

        }
    }
}
