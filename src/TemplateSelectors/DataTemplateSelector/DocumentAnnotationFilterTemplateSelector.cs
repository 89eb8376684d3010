/*
 * Renders entries in the annotation filter list: a DocumentAnnotationFilterListViewModel gets the
 * button template, and every other item, null included, gets the toggle template.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class DocumentAnnotationFilterTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate ToggleFilterTemplate { get; set; }
        public DataTemplate ButtonFilterTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DocumentAnnotationFilterListViewModel)
            {
                return ButtonFilterTemplate;
            }
            return ToggleFilterTemplate;
        }
    }
}
