using MvvmCross.ViewModels;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Helpers;

namespace LannoDor.Core.Models.Workflows
{
    /// <summary>
    /// What a workflow pin on a document page shows: its workflow's status colour, icon and number,
    /// at X/Y in document units of page PageIndex.
    /// </summary>
    public class WorkflowPinInfo : MvxNotifyPropertyChanged
    {
        public WorkflowPinInfo(Workflow workflow)
        {
            Workflow = workflow;
        }

        public Workflow Workflow { get; }

        public Guid WorkflowId => Workflow.Id;
        public string Status => Workflow.Status;
        public int PageIndex => Workflow.PinPageIndex;
        public double X => Workflow.PinX;
        public double Y => Workflow.PinY;
        public string WorkflowStatusColor => WorkflowVisuals.PillColors(Workflow.StatusColor, null).Item2;
        public string WorkflowStatusBorderColor => WorkflowVisuals.PillColors(Workflow.StatusColor, null).Item1;
        public string WorkflowIconName => Workflow.IconName;
        public string WorkflowNumber => Workflow.Number.ToString();
    }
}
