using MvvmCross.ViewModels;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Helpers;

namespace LannoDor.Core.ViewModels.Workflows.Entities
{
    /// <summary>
    /// A workflow as lists, details and pin snapshots show it. Views bind the entity's fields
    /// through Workflow; Update raises every property.
    /// </summary>
    public class WorkflowViewModel : MvxNotifyPropertyChanged
    {
        private Workflow _workflow;
        private string _pinImagePath;

        public WorkflowViewModel(Workflow workflow)
        {
            _workflow = workflow;
        }

        public Workflow Workflow => _workflow;

        public string Number => _workflow.Number.ToString();

        public string StatusColor => WorkflowVisuals.PillColors(_workflow.StatusColor, null).Item2;

        public string StatusBorderColor => WorkflowVisuals.PillColors(_workflow.StatusColor, null).Item1;

        public bool IsPinned => _workflow.PinDocumentId != null;

        public double PinX => _workflow.PinX;

        public double PinY => _workflow.PinY;

        public double PinDocumentWidth => _workflow.PinDocumentWidth;

        public double PinDocumentHeight => _workflow.PinDocumentHeight;

        /// <summary>
        /// The local file of the pin's page image, once downloaded.
        /// </summary>
        public string PinImagePath
        {
            get => _pinImagePath;
            set => SetProperty(ref _pinImagePath, value);
        }

        public void Update(Workflow workflow)
        {
            _workflow = workflow;
            RaiseAllPropertiesChanged();
        }
    }
}
