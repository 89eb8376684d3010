/*
 * Offers every IssueImpact value, sorted by numeric value, and sets the chosen one on the issue.
 * The list needs no lookups, so the constructor fills it.
 */
using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    public class IssueSelectImpactViewModel : IssueSelectModalViewModel<IssueImpact>
    {
        public IssueSelectImpactViewModel(IMvxNavigationService navigationService) : base(navigationService) =>
            Options = Enum.GetValues<IssueImpact>();

        protected override void Apply(Issue issue, IssueImpact option) => issue.Impact = option;
    }
}
