/*
 * Covers daily reports: creating and listing them by week, filtering to an exact date, validating
 * visitors, the default delivery time, approval and rejection, and the free-plan ad screen. The
 * constructor puts the fixture's account on the "pro" plan on the server host before each test,
 * and Dispose clears the plan afterwards, so the plan does not carry over between tests. View
 * models are either loaded directly with Load or reached through Navigation and the recorded
 * presenter.
 */
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Enums.DailyReport;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.DailyReports.Modals;
using LannoDor.Core.ViewModels.DailyReports.Popovers;
using LannoDor.Core.ViewModels.DailyReports.Sections;
using LannoDor.Server;
using static LannoDor.Core.Tests.TestNavigation;

namespace LannoDor.Core.Tests
{
    /// <summary>
    /// Daily reports are a paid-plan feature: each test but the free-plan one runs on a paid plan.
    /// </summary>
    public sealed class DailyReportTests : IDisposable
    {
        /// <summary>
        /// A fixed Wednesday keeps the week grouping predictable; its week is expected to start on
        /// the Monday two days earlier.
        /// </summary>
        private static readonly DateTime Wednesday = new(2024, 5, 8);
        private readonly Project _project = new() { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower A" };

        public DailyReportTests() => ServerHost.SetPlan(ServerFixture.Email, "pro");

        public void Dispose() => ServerHost.SetPlan(ServerFixture.Email, null);

        [Fact]
        public async Task ACreatedReportIsListedUnderItsWeek()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var create = Load<CreateOrEditDailyReportViewModel, DailyReport>(new DailyReport { ProjectId = _project.Id });
            // The report is created at 15:00, but the listed date is the bare day, as the
            // assertion against Wednesday at midnight shows.
            create.Date = Wednesday.AddHours(15);
            await create.SaveCommand.ExecuteAsync();

            await Navigation.ShowDailyReports(app.Resolve<IAccountService>(), _project);

            var week = Assert.Single(Assert.IsType<DailyReportListViewModel>(Assert.Single(Presenter.ViewModels)).WeekGroups);
            // The Wednesday falls in the week that starts on the Monday two days before it.
            Assert.Equal(new DateTime(2024, 5, 6), week.WeekStart);
            Assert.Equal(Wednesday, Assert.Single(week.DailyReports).Date);
        }

        [Fact]
        public async Task TheExactDateFilterKeepsOnlyThatDay()
        {
            await using var app = await ServerFixture.StartSignedIn();
            await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday);
            // Two reports on consecutive days, so an exact filter on the first day must drop the
            // second.
            await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday.AddDays(1));
            var list = Load<DailyReportListViewModel, Project>(_project);
            await list.InitializeTask;
            var filter = Load<DailyReportListFilterViewModel, DailyReportListViewModel>(list);

            // The filter only takes effect when ApplyCommand runs, and it changes the list view
            // model it was loaded with.
            filter.IsExact = true;
            filter.Date = Wednesday;
            await filter.ApplyCommand.ExecuteAsync();

            Assert.Equal(Wednesday, Assert.Single(Assert.Single(list.WeekGroups).DailyReports).Date);
        }

        [Fact]
        public async Task AVisitorLeavingBeforeArrivingIsRefused()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var report = await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday);
            // No item id is passed, and for the Visitors section the addition offers a
            // VisitorItemViewModel to fill in.
            var addition = Load<DailyReportAdditionViewModel, (DailyReport, DailyReportSection, Guid?)>((report, DailyReportSection.Visitors, null));
            var visitor = Assert.IsType<VisitorItemViewModel>(addition.Item);

            visitor.Arrival = Wednesday.AddHours(10);
            // The departure is one hour before the arrival.
            visitor.Departure = Wednesday.AddHours(9);
            await addition.SaveCommand.ExecuteAsync();

            Assert.Equal(Strings.daily_report_error_departure_before_arrival, addition.Error);
            // The refused visitor must not reach the stored report.
            Assert.Empty(Assert.Single(await app.Resolve<IDailyReportService>().GetReports(_project.Id)).Visitors);
        }

        [Fact]
        public async Task ADeliveryAddedWithNoTimeGetsTheDefaultTime()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var report = await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday);
            var addition = Load<DailyReportAdditionViewModel, (DailyReport, DailyReportSection, Guid?)>((report, DailyReportSection.Deliveries, null));

            // Saved without setting any time on the delivery.
            await addition.SaveCommand.ExecuteAsync();

            var delivery = Assert.Single(Assert.Single(await app.Resolve<IDailyReportService>().GetReports(_project.Id)).Deliveries);
            // Only the date parts are compared: the delivery's date must equal that of the
            // report's default time.
            Assert.Equal(DailyReportService.DefaultTime(Wednesday).Date, delivery.Time?.Date);
        }

        [Fact]
        public async Task ApprovingMovesTheReportToApprovedAndRejectingWithoutACommentIsRefused()
        {
            await using var app = await ServerFixture.StartSignedIn();
            var service = app.Resolve<IDailyReportService>();
            // The report is submitted first, so the approve and reject checks start from
            // Submitted.
            var report = await service.Submit(await service.Create(_project.Id, Wednesday));

            // The bool is false for a reject and true for an approve, going by the status each one
            // produces.
            var reject = Load<DailyReportApproveRejectViewModel, (DailyReport, bool)>((report, false));
            // Rejecting with no comment must be refused and leave the status at Submitted.
            await reject.ConfirmCommand.ExecuteAsync();
            Assert.Equal(Strings.daily_report_error_comment_required, reject.Error);
            Assert.Equal(ReportStatus.Submitted, Assert.Single(await service.GetReports(_project.Id)).Status);

            await Load<DailyReportApproveRejectViewModel, (DailyReport, bool)>((report, true)).ConfirmCommand.ExecuteAsync();
            Assert.Equal(ReportStatus.Approved, Assert.Single(await service.GetReports(_project.Id)).Status);
        }

        [Fact]
        public async Task OnTheFreePlanOpeningDailyReportsShowsTheProAdScreen()
        {
            // Clears the plan set by the constructor before starting, so the signed-in account is
            // on the free plan.
            ServerHost.SetPlan(ServerFixture.Email, null);
            await using var app = await ServerFixture.StartSignedIn();

            await Navigation.ShowDailyReports(app.Resolve<IAccountService>(), _project);

            Assert.IsType<DailyReportsProAdViewModel>(Assert.Single(Presenter.ViewModels));
        }
    }
}
