/*
 * Renders FilterItemViewModel entries flagged IsSwitch as toggles. Every other item, including
 * non-filter items and null, is rendered as a button.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels.Filters;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class IssueFiltersTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate ToggleFilterTemplate { get; set; }
        public DataTemplate ButtonFilterTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is FilterItemViewModel filterItem && filterItem.IsSwitch)
            {
                return ToggleFilterTemplate;
            }

            return ButtonFilterTemplate;
        }
    }
}
