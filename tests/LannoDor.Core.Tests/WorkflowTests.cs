/*
 * Tests the workflow list, detail and history screens, file upload errors, reference number edits
 * and the gating by plan. Start sets the account's plan on ServerHost, signs in, and seeds a
 * project with three workflows plus the history of workflow 1. Dispose resets the plan to null
 * after each test so the plan does not carry over. OpenList shows the workflows through
 * WorkflowService and fetches the shown view model with Shown. OpenDetail then selects workflow 1
 * from that list.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.Helpers;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Core.ViewModels.Workflows.Modals;
using LannoDor.Server;
using MvvmCross;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    public class WorkflowTests : IDisposable
    {
        private readonly Project _project = new() { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower A" };

        /// <summary>
        /// xUnit calls Dispose after each test, which clears the plan that Start set.
        /// </summary>
        public void Dispose() => ServerHost.SetPlan(ServerFixture.Email, null);

        [Fact]
        public async Task WorkflowsGroupedByStatusPutEachUnderItsStatus()
        {
            await using var app = await Start("pro");
            var list = await OpenList();

            list.SelectGroupByCommand.Execute(list.GroupByOptions.Single(o => o.Name == "Status"));

            Assert.True(list.IsGrouped);
            // Groups are listed as Closed before Open. Workflows 1 and 3 share the Open group.
            Assert.Equal(["Closed: 2", "Open: 1,3"], list.Groups.Select(g => $"{g.Name}: {string.Join(",", g.Workflows.Select(w => w.Number))}"));
        }

        [Fact]
        public async Task SelectingARowOpensItsDetail()
        {
            await using var app = await Start("pro");
            var detail = await OpenDetail();

            Assert.Equal("Pour slab", detail.Workflow.Workflow.Title);
            Assert.Equal(4, detail.HistoryItems.Count);
        }

        [Fact]
        public async Task TogglingTheHistorySortReversesTheOrder()
        {
            await using var app = await Start("pro");
            var detail = await OpenDetail();
            // Captured before the toggle. The next assertion checks that the default order is
            // newest first.
            var newestFirst = detail.FilteredHistoryItems.Select(h => h.Date).ToList();

            detail.ToggleHistorySortCommand.Execute(null);

            Assert.Equal(newestFirst.OrderByDescending(d => d), newestFirst);
            // Enumerable.Reverse is used because List<T>.Reverse reverses in place and returns
            // void.
            Assert.Equal(Enumerable.Reverse(newestFirst), detail.FilteredHistoryItems.Select(h => h.Date));
        }

        [Fact]
        public async Task AHistoryFilterKeepsOnlyTheChosenAction()
        {
            await using var app = await Start("pro");
            var detail = await OpenDetail();
            // The first filter is chosen and then its "Comment added" value. Only the two
            // CommentAdded items that Start seeded should remain.
            await detail.ShowHistoryFiltersCommand.ExecuteAsync(null);
            var filters = Shown<WorkflowHistoryItemsFiltersViewModel>();

            filters.WorkflowFilterSelected.Execute(detail.HistoryFilters[0]);
            filters.FilterValueSelectedCommand.Execute(detail.HistoryFilters[0].Values.Single(v => v.Name == "Comment added"));

            Assert.Equal([HistoryFieldAction.CommentAdded, HistoryFieldAction.CommentAdded], detail.FilteredHistoryItems.Select(h => h.Action));
        }

        [Fact]
        public async Task AFileUploadThatTheServerRefusesListsTheFileInTheUploadErrors()
        {
            await using var app = await Start("pro");
            var detail = await OpenDetail();
            // Left unawaited so the test can drive the select-file screen that the command shows.
            _ = detail.AttachFilesCommand.ExecuteAsync();
            var select = Shown<WorkflowSelectFileViewModel>();
            var path = Path.Combine(app.DataPath, "photo.jpg");
            await File.WriteAllBytesAsync(path, [1, 2, 3]);
            select.Files.Add(new SelectFileResult { Filename = "photo.jpg", FullPath = path, Size = 3 });

            // Ending the session makes the server refuse the upload that follows.
            await app.Resolve<ApiClient>().Delete("api/session");
            await select.UploadCommand.ExecuteAsync();

            Assert.Equal("photo.jpg", Assert.Single(Shown<WorkflowFileUploadErrorViewModel>().Files).Filename);
        }

        [Fact]
        public async Task HistoryListsAnEditAfterItsPopupCloses()
        {
            await using var app = await Start("pro");
            var detail = await OpenDetail();
            // Awaited only after Save, because the command waits for the popup to close.
            var editing = detail.EditReferenceNumberCommand.ExecuteAsync();
            var popup = Shown<ReferenceNumberViewModel>();
            popup.ReferenceNumber = "RFI-7";
            popup.SaveCommand.Execute(null);
            await editing;

            // The history is sorted newest first, so the edit appears at the top.
            Assert.Equal(HistoryFieldAction.ReferenceNumberChanged, detail.FilteredHistoryItems.First().Action);
        }

        [Fact]
        public async Task OnTheFreePlanTheProAdScreenShows()
        {
            await using var app = await Start("free");

            await app.Resolve<WorkflowService>().ShowWorkflows(_project);

            // On the free plan, the ad is the only screen shown.
            Assert.IsType<WorkflowsProAdViewModel>(Assert.Single(Presenter.ViewModels));
        }

        private async Task<WorkflowsViewModel> OpenList()
        {
            await Mvx.IoCProvider.Resolve<WorkflowService>().ShowWorkflows(_project);
            return Shown<WorkflowsViewModel>();
        }

        private async Task<WorkflowDetailViewModel> OpenDetail()
        {
            var list = await OpenList();
            // The groups are flattened because the list is grouped; workflow 1 is the one with
            // seeded history.
            await list.SelectionChangedCommand.ExecuteAsync(list.Groups.SelectMany(g => g.Workflows).Single(w => w.Workflow.Number == 1));
            return Shown<WorkflowDetailViewModel>();
        }

        /// <summary>
        /// Signs in on the plan, with navigation recording what is shown, and a project holding
        /// workflows 1 and 3 open, 2 closed; workflow 1 has four history items, two of them comments.
        /// </summary>
        private async Task<ServerFixture> Start(string plan)
        {
            // The plan is set before sign-in.
            ServerHost.SetPlan(ServerFixture.Email, plan);
            var app = await ServerFixture.StartSignedIn();

            var client = app.Resolve<ApiClient>();
            await client.Put("projects", _project.Id.ToString(), _project);
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            // The Zip pairs the ids with the numbers and statuses, so ids[0] is workflow 1 with
            // status Open.
            foreach (var (id, number, status) in ids.Zip([1, 2, 3], ["Open", "Closed", "Open"]))
            {
                await client.Put("workflows", id.ToString(), new Workflow { Id = id, ProjectId = _project.Id, Number = number, Status = status, Title = "Pour slab" });
            }

            HistoryFieldAction[] actions = [HistoryFieldAction.Created, HistoryFieldAction.CommentAdded, HistoryFieldAction.StatusChanged, HistoryFieldAction.CommentAdded];
            for (var i = 0; i < actions.Length; i++)
            {
                // The dates run from today minus 5 days to today minus 2 days, rising with i. That
                // makes the last CommentAdded item the newest.
                var item = new WorkflowHistoryItem { Id = Guid.NewGuid(), WorkflowId = ids[0], Date = DateTime.Today.AddDays(i - 5), Action = actions[i] };
                await client.Put("workflow-history", item.Id.ToString(), item);
            }

            return app;
        }
    }
}
