/*
 * Backs the context menu of one workflow attachment. Its Value arrives through IContextMenuData,
 * and the owning WorkflowDetailViewModel arrives in Prepare. Both commands close the popover
 * before they act. Opening fetches the file and hands a renamed copy to the platform file manager.
 * Removing deletes the attachment, refreshes the workflow view model and reloads the owner's
 * history.
 */
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Workflows.Popovers
{
    /// <summary>
    /// The menu of a workflow's attachment (Value, the element's data): open or remove it.
    /// </summary>
    public class WorkflowItemMenuViewModel : BaseViewModel, IMvxViewModel<WorkflowDetailViewModel>, IContextMenuData<WorkflowAttachment>
    {
        private WorkflowDetailViewModel _detail;
        private WorkflowAttachment _value;

        public WorkflowItemMenuViewModel(WorkflowService workflowService, IMvxNavigationService navigationService)
        {
            OpenCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                var path = await workflowService.GetFile(Value.FileId);
                // The copy sits beside the fetched file and is named after the attachment, so the
                // opening app sees a readable name and extension; for FileId 42 and Name
                // "plan.pdf" it becomes "42-plan.pdf". GetFileName drops any folders in Name, and
                // an existing copy of that name is overwritten.
                var named = Path.Combine(Path.GetDirectoryName(path)!, Value.FileId + "-" + Path.GetFileName(Value.Name));
                File.Copy(path, named, true);
                Mvx.IoCProvider.Resolve<IFileManager>().OpenWith(named);
            });
            RemoveCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                await workflowService.RemoveAttachment(_detail.Workflow.Workflow, Value);
                // Update is given the same entity the removal was applied to, so the view model
                // reflects it before the history is read again.
                _detail.Workflow.Update(_detail.Workflow.Workflow);
                await _detail.LoadHistory();
            });
        }

        public WorkflowAttachment Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public ICommand OpenCommand { get; }

        public ICommand RemoveCommand { get; }

        public void Prepare(WorkflowDetailViewModel parameter) => _detail = parameter;
    }
}
