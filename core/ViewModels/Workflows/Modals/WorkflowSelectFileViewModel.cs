/*
 * Collects files and attaches them to a workflow, in a modal that returns true once an upload ran.
 * Browse appends whatever the platform file manager returns, and Remove drops one file. Upload is
 * enabled only while Files is non-empty; the CollectionChanged handler keeps that check current.
 * Upload hands all files to the workflow service, refreshes the workflow view model and closes
 * with true. If any files failed, it then opens the error modal with them.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Modals
{
    /// <summary>
    /// Chooses files and attaches them to a workflow; the files that fail are shown after. The
    /// result tells whether an upload ran.
    /// </summary>
    public class WorkflowSelectFileViewModel : BaseViewModel, IMvxViewModel<WorkflowViewModel, bool>
    {
        public WorkflowSelectFileViewModel(WorkflowService workflowService, IMvxNavigationService navigationService)
        {
            BrowseCommand = new MvxAsyncCommand(async () =>
            {
                // A null result adds nothing. A file picked twice is added twice.
                foreach (var file in await Mvx.IoCProvider.Resolve<IFileManager>().SelectFiles() ?? Array.Empty<SelectFileResult>())
                {
                    Files.Add(file);
                }
            });
            RemoveFileCommand = new MvxCommand<SelectFileResult>(file => Files.Remove(file));
            UploadCommand = new MvxAsyncCommand(async () =>
            {
                var failed = await workflowService.AttachFiles(Workflow.Workflow, Files);
                // Update is given the same entity and raises every property, so bindings reread
                // the entity after AttachFiles.
                Workflow.Update(Workflow.Workflow);
                await navigationService.Close(this, true);
                // The error modal opens only after this modal has closed.
                if (failed.Count > 0)
                {
                    await navigationService.Navigate<WorkflowFileUploadErrorViewModel, List<SelectFileResult>>(failed);
                }
            }, () => Files.Count > 0);
            CancelCommand = new MvxAsyncCommand(() => navigationService.Close(this, false));
            Files.CollectionChanged += (_, _) => UploadCommand.RaiseCanExecuteChanged();
        }

        public WorkflowViewModel Workflow { get; private set; }

        public ObservableCollection<SelectFileResult> Files { get; } = new();

        public ICommand BrowseCommand { get; }

        public ICommand RemoveFileCommand { get; }

        public MvxAsyncCommand UploadCommand { get; }

        public ICommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare(WorkflowViewModel parameter) => Workflow = parameter;
    }
}
