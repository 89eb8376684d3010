/*
 * Lets the user pick the issue's type from the project lookups held by the detail; choosing one
 * stores its id, and choosing none stores null.
 */
using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    public class IssueSelectTypeModalViewModel : IssueSelectModalViewModel<IssueType>
    {
        public IssueSelectTypeModalViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override void Prepare(IssueDetailViewModel detail)
        {
            base.Prepare(detail);
            Options = detail.Lookups.Types;
        }

        protected override void Apply(Issue issue, IssueType option) => issue.TypeId = option?.Id;
    }
}
