/*
 * Closes the issue from its detail screen in three awaited steps: an optional comment is posted
 * through the issue service, the change of status to Closed is handed to the detail's Apply, and
 * the modal closes.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Closes the issue, with an optional closing comment.
    /// </summary>
    public class IssueCloseViewModel : IssueModalViewModel
    {
        private string _comment;

        public IssueCloseViewModel(IMvxNavigationService navigationService, IssueService issueService) : base(navigationService)
        {
            CloseIssueCommand = new MvxAsyncCommand(async () =>
            {
                // A blank or whitespace-only comment is skipped, so closing without text posts
                // nothing.
                if (!string.IsNullOrWhiteSpace(Comment))
                    await issueService.AddComment(Detail.Issue, Comment);
                await Detail.Apply(issue => issue.Status = IssueStatus.Closed);
                await NavigationService.Close(this);
            });
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public MvxAsyncCommand CloseIssueCommand { get; }
    }
}
