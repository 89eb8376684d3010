/*
 * Offers every IssuePriority value, sorted by numeric value, and sets the chosen one on the issue.
 * No lookups are needed, so the constructor fills the list.
 */
using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    public class IssueSelectPriorityViewModel : IssueSelectModalViewModel<IssuePriority>
    {
        public IssueSelectPriorityViewModel(IMvxNavigationService navigationService) : base(navigationService) =>
            Options = Enum.GetValues<IssuePriority>();

        protected override void Apply(Issue issue, IssuePriority option) => issue.Priority = option;
    }
}
