/*
 * Picks the template for a workflow detail group from the group's Type, with one optional template
 * per WorkflowGroup value. Unlike the other selectors it never calls the base selector: items that
 * are not a GroupViewModel and unmatched types both get null, so no template is chosen.
 */
using LannoDor.Core.Enums.Workflow;
using LannoDor.Core.ViewModels.Workflows.Groups;
using LannoDor.Client.Entities.Workflow;
using System.Windows.Controls;
using System.Windows;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class WorkflowGroupTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate? GeneralTemplate { get; set; }
        public DataTemplate? DescriptionTemplate { get; set; }
        public DataTemplate? CommentsTemplate { get; set; }
        public DataTemplate? RelatedItemsTemplate { get; set; }
        public DataTemplate? AdditionalInformationTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            //Check if the type is main group.
            var groupType = (item as GroupViewModel)?.Type;

            // The null-conditional access yields null when item is null or is not a
            // GroupViewModel.
            if (groupType != null)
            {
                switch (groupType)
                {
                    case WorkflowGroup.General:
                        return this.GeneralTemplate;
                    case WorkflowGroup.Description:
                        return this.DescriptionTemplate;
                    case WorkflowGroup.Comments:
                        return this.CommentsTemplate;
                    case WorkflowGroup.RelatedItems:
                        return this.RelatedItemsTemplate;
                    case WorkflowGroup.AdditionalInformation:
                        return this.AdditionalInformationTemplate;
                }
            }
            // This null is also returned for WorkflowGroup values that have no case.
            return null;
        }
    }
}
