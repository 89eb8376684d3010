/*
 * Chooses the header for a grouped list: groups whose Name is an IssueStatus get the status
 * header, and any other group or item gets the first-row template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LannoDor.Client.Entities.IssueTracking;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class IssueGroupingHeaderTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate FirstRowTemplate { get; set; }
        public DataTemplate StatusTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The pattern test also fails for null items and for items that are not a
            // CollectionViewGroup, which then get FirstRowTemplate.
            if ((item as CollectionViewGroup)?.Name is IssueStatus status)
            {
                return StatusTemplate;
            }

            return FirstRowTemplate;
        }
    }
}
