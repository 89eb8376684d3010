/*
 * Lets the user pick the issue's assignee from the project lookups held by the detail; choosing
 * one stores its id, and choosing none stores null.
 */
using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    public class IssueSelectAssigneeViewModel : IssueSelectModalViewModel<IssueAssignee>
    {
        public IssueSelectAssigneeViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override void Prepare(IssueDetailViewModel detail)
        {
            base.Prepare(detail);
            Options = detail.Lookups.Assignees;
        }

        protected override void Apply(Issue issue, IssueAssignee option) => issue.AssigneeId = option?.Id;
    }
}
