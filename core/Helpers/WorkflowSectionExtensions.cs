/*
 * Maps a workflow section to the details group that shows it: Description, Comments, RelatedItems
 * and AdditionalInformation to the same-named groups, any other section to General.
 */
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Enums.Workflow;

namespace LannoDor.Core.Helpers
{
    public static class WorkflowSectionExtensions
    {
        /// <summary>
        /// The details group that shows the section.
        /// </summary>
        public static WorkflowGroup ToWorkflowGroup(this WorkflowSection section) => section switch
        {
            WorkflowSection.Description => WorkflowGroup.Description,
            WorkflowSection.Comments => WorkflowGroup.Comments,
            WorkflowSection.RelatedItems => WorkflowGroup.RelatedItems,
            WorkflowSection.AdditionalInformation => WorkflowGroup.AdditionalInformation,
            _ => WorkflowGroup.General
        };
    }
}
