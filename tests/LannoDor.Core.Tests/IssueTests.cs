/*
 * Drives the issue-tracking view models against a local server started for each test, with the
 * demo account signed in, and reads what the recording presenter was asked to show. Create starts
 * the list's create command without awaiting it, picks a category and waits for the new detail to
 * initialize. It then sets the title and priority and saves, awaiting the create command only once
 * the save succeeded. OpenNewIssue builds on Create by reopening the single created issue, so
 * every detail test works on one saved issue.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class IssueTests
    {
        [Fact]
        public async Task AnIssueCreatedWithATitleAndAPriorityIsSavedAndListsFirstInItsGroup()
        {
            // The await using disposes the server, clears the process-wide container and deletes
            // the temporary folder when the test ends.
            await using var app = await ServerFixture.StartSignedIn();
            var list = await OpenList();
            await Create(list, "Crack in slab");
            // Created second, this issue is expected to carry number 2 and so head the descending
            // list ahead of number 1.
            await Create(list, "Missing handrail", IssuePriority.High);

            // Within the number-descending grouping, the first item with status New is the top of
            // the New group.
            var first = list.WithGroupNumberDescending.First(i => i.Status == IssueStatus.New);
            Assert.Equal((2, "Missing handrail", IssuePriority.High), (first.Number, first.Title, first.Priority));
        }

        [Fact]
        public async Task AnIssueWithAnEmptyTitleIsRefusedWithItsMessage()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var list = await OpenList();
            // A title of only a space is expected to count as empty. The save fails, so Create
            // returns without awaiting the create command, which would otherwise stay pending
            // while the detail is open.
            var detail = await Create(list, " ");

            Assert.Equal("Enter a title for the issue.", detail.ErrorMessage);
            // The refresh reloads the list, so the empty result shows that nothing was stored, not
            // just that the list was never updated.
            await list.RefreshCommand.ExecuteAsync();
            Assert.Empty(list.AllIssues);
        }

        [Fact]
        public async Task ChangingTheAssigneeAddsAHistoryEventNamingTheOldAndNewAssignee()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var detail = await OpenNewIssue();
            // The assignee is first set to id 1 and then changed to id 2. The history entry
            // checked below is for that second change.
            await Select<IssueSelectAssigneeViewModel, IssueAssignee>(detail.SelectAssigneeCommand, detail.Lookups.Assignees.Single(a => a.Id == "1"));
            await Select<IssueSelectAssigneeViewModel, IssueAssignee>(detail.SelectAssigneeCommand, detail.Lookups.Assignees.Single(a => a.Id == "2"));

            await detail.HistoryCommand.ExecuteAsync();
            // The assertion expects the first history entry to be the latest change, from the name
            // of assignee 1 to the name of assignee 2.
            var change = Shown<IssueHistoryViewModel>().Entries.First();
            Assert.Equal(("assignee", "Dana Demo", "Sam Site"), (change.Field, change.OldValue, change.NewValue));
        }

        [Fact]
        public async Task ClosingAnIssueMovesItOutOfTheOpenFilter()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var detail = await OpenNewIssue();
            // The detail's close command only opens the close dialog; the dialog's own command
            // below performs the close.
            await detail.CloseIssueCommand.ExecuteAsync();
            await Shown<IssueCloseViewModel>().CloseIssueCommand.ExecuteAsync();

            // This is the list opened by OpenNewIssue, the last IssuesViewModel recorded.
            var list = Shown<IssuesViewModel>();
            await list.RefreshCommand.ExecuteAsync();
            Assert.Equal(IssueStatus.Closed, Assert.Single(list.AllIssues).Status);
            // The closed issue is still in AllIssues, but this view is expected to leave it out.
            Assert.Empty(list.NoGroupNumberDescending);
        }

        [Fact]
        public async Task ACommentAppearsWithItsAuthorAndDate()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var detail = await OpenNewIssue();
            await detail.CommentsCommand.ExecuteAsync();
            var comments = Shown<IssueCommentViewModel>();
            comments.Text = "Fixed by Friday";
            await comments.SendCommand.ExecuteAsync();

            var comment = Assert.Single(comments.Comments);
            // The comment date is converted to local time and reduced to its date so that it can
            // be compared with today.
            Assert.Equal(("Fixed by Friday", "Dana Demo", DateTime.Today), (comment.Text, comment.AuthorName, comment.Date.LocalDateTime.Date));
        }

        [Fact]
        public async Task ACreatedIssueIsListedWhenItsDetailCloses()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var list = await OpenList();
            await Create(list, "Crack in slab");

            // No refresh is done here: the list is expected to reload on its own when the create
            // command ends as the detail closes.
            Assert.Equal("Crack in slab", Assert.Single(list.AllIssues).Title);
        }

        private async Task<IssuesViewModel> OpenList()
        {
            // A new Guid is passed as the navigation parameter, and the recorded instance is read
            // back with Shown.
            await Navigation.Navigate<IssuesViewModel, Guid>(Guid.NewGuid());
            return Shown<IssuesViewModel>();
        }

        /// <summary>
        /// Creates an issue through the list's new-issue steps; once saved, waits for the list's
        /// command, which ends when the detail closes. Returns the detail.
        /// </summary>
        private async Task<IssueDetailViewModel> Create(IssuesViewModel list, string title, IssuePriority priority = IssuePriority.None)
        {
            // Not awaited here: this command runs until the detail it opens closes, so awaiting it
            // would block before the title is entered.
            var creating = list.CreateIssueCommand.ExecuteAsync();
            // The category choice leads on to the detail. Its task is discarded, and the detail is
            // reached through Ready instead.
            _ = Shown<IssueSelectCategoryViewModel>().SelectCommand.ExecuteAsync();
            // Waiting for initialization ensures the detail's loaded state is in place before the
            // title is written over it.
            var detail = await Ready<IssueDetailViewModel>();
            detail.Title = title;
            // The priority goes through the modal even when it is the default None, the same path
            // a user takes.
            await Select<IssueSelectPriorityViewModel, IssuePriority>(detail.SelectPriorityCommand, priority);
            await detail.SaveCommand.ExecuteAsync();
            // Only a successful save closes the detail. After a refused save, awaiting the create
            // command would never return.
            if (detail.IsSaved)
                await creating;
            return detail;
        }

        private async Task<IssueDetailViewModel> OpenNewIssue()
        {
            var list = await OpenList();
            await Create(list, "Leak");
            // This task is discarded for the same reason as in Create: the open command lasts as
            // long as the detail stays open.
            _ = list.OpenIssueCommand.ExecuteAsync(list.AllIssues.Single());
            return await Ready<IssueDetailViewModel>();
        }

        /// <summary>
        /// The view model last shown, once initialized (its opening command runs until it closes).
        /// </summary>
        private static async Task<T> Ready<T>() where T : IMvxViewModel
        {
            // Shown takes the last recorded instance of T, so this is the view model just opened
            // rather than an earlier one of the same type.
            var viewModel = Shown<T>();
            await viewModel.InitializeTask;
            return viewModel;
        }

        /// <summary>
        /// Opens the modal through the given command, then selects the option with the last modal
        /// of that type that was shown.
        /// </summary>
        private async Task Select<TModal, T>(MvxAsyncCommand open, T option) where TModal : IssueSelectModalViewModel<T>
        {
            await open.ExecuteAsync();
            await Shown<TModal>().SelectCommand.ExecuteAsync(option);
        }
    }
}
