/*
 * Lets the user pick the issue's category from the project lookups held by the detail; choosing
 * one stores its id, and choosing none stores null.
 */
using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    public class IssueSelectCategoryModalViewModel : IssueSelectModalViewModel<IssueCategory>
    {
        public IssueSelectCategoryModalViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override void Prepare(IssueDetailViewModel detail)
        {
            base.Prepare(detail);
            Options = detail.Lookups.Categories;
        }

        protected override void Apply(Issue issue, IssueCategory option) => issue.CategoryId = option?.Id;
    }
}
