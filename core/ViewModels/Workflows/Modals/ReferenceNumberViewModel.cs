/*
 * Edits a workflow's reference number in a modal that returns true only when a change was saved.
 * Prepare copies the current number into the editable field. Save trims the field and compares it
 * with the stored value. If they differ, Save writes the new value to the entity, saves it with a
 * history entry carrying the old and new values, and refreshes the bound view model before
 * closing. Cancel closes with false.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Helpers;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Modals
{
    /// <summary>
    /// Edits a workflow's reference number; the result tells whether it was saved.
    /// </summary>
    public class ReferenceNumberViewModel : BaseViewModel, IMvxViewModel<WorkflowViewModel, bool>
    {
        private string _referenceNumber;

        public ReferenceNumberViewModel(WorkflowService workflowService, IMvxNavigationService navigationService)
        {
            SaveCommand = new MvxAsyncCommand(async () =>
            {
                var workflow = Workflow.Workflow;
                var old = workflow.ReferenceNumber;
                // After trimming, "  A1 " against a stored "A1" counts as no change. A null field
                // stays null and counts as no change against a null number.
                var value = ReferenceNumber?.Trim();
                if (value != old)
                {
                    workflow.ReferenceNumber = value;
                    await workflowService.Save(workflow, HistoryFieldAction.ReferenceNumberChanged, old, value);
                    Workflow.Update(workflow);
                }

                await navigationService.Close(this, value != old);
            });
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this, false));
        }

        public WorkflowViewModel Workflow { get; private set; }

        public string ReferenceNumber
        {
            get => _referenceNumber;
            set => SetProperty(ref _referenceNumber, value);
        }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare(WorkflowViewModel parameter)
        {
            Workflow = parameter;
            ReferenceNumber = parameter.Workflow.ReferenceNumber;
        }
    }
}
