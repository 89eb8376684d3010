using MvvmCross.Plugin.Messenger;
using LannoDor.Client.Entities.Workflow;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// Asks the workflow details to show a section.
    /// </summary>
    public class WorkflowScrollToMessage : MvxMessage
    {
        public WorkflowScrollToMessage(object sender, WorkflowSection section) : base(sender)
        {
            Section = section;
        }

        public WorkflowSection Section { get; }
    }
}
