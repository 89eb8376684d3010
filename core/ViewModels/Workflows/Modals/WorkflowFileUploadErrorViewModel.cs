/*
 * Shows the files whose attachment failed, handed in through Prepare. One command closes the
 * modal.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Modals
{
    /// <summary>
    /// The files that could not be attached to a workflow.
    /// </summary>
    public class WorkflowFileUploadErrorViewModel : BaseViewModel, IMvxViewModel<List<SelectFileResult>>
    {
        public WorkflowFileUploadErrorViewModel(IMvxNavigationService navigationService)
        {
            // Closing returns no result to the caller.
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public List<SelectFileResult> Files { get; private set; }

        public ICommand CloseCommand { get; }

        public void Prepare(List<SelectFileResult> parameter) => Files = parameter;
    }
}
