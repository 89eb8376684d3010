/*
 * Lists one entry per WorkflowSection value for the workflow detail screen. Picking one closes the
 * popover and publishes a WorkflowScrollToMessage carrying the section, leaving the scrolling to
 * whoever receives it.
 */
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Messages;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Core.ViewModels.Workflows.Popovers
{
    /// <summary>
    /// The sections of the workflow details; choosing one shows it.
    /// </summary>
    public class WorkflowJumpToMenuViewModel : BaseViewModel, IMvxViewModel<WorkflowDetailViewModel>
    {
        public WorkflowJumpToMenuViewModel(IMvxNavigationService navigationService, IMvxMessenger messenger)
        {
            // The can-execute check rejects a null item, so the body always has a section to read.
            JumpToCommand = new MvxAsyncCommand<WorkflowDropdownItem<WorkflowSection>>(async section =>
            {
                await navigationService.Close(this);
                messenger.Publish(new WorkflowScrollToMessage(this, section.Value));
            }, section => section != null);
        }

        public List<WorkflowDropdownItem<WorkflowSection>> Sections { get; private set; }

        public ICommand JumpToCommand { get; }

        /// <summary>
        /// Each title is read from the detail's Groups at the section's integer value, so
        /// WorkflowSection values must line up with the group order built in
        /// WorkflowDetailViewModel.Prepare, or the index falls out of range.
        /// </summary>
        public void Prepare(WorkflowDetailViewModel parameter) =>
            Sections = Enum.GetValues<WorkflowSection>()
                .Select(s => new WorkflowDropdownItem<WorkflowSection>(s, parameter.Groups[(int)s].Title))
                .ToList();
    }
}
