using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Where the issue sits: its document, page and point.
    /// </summary>
    public class IssueDocumentPreviewViewModel : IssueModalViewModel
    {
        public IssueDocumentPreviewViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public IssueLocation Location => Detail.Issue.Location;

        public int PageNumber => (Location?.PageIndex ?? 0) + 1;
    }
}
