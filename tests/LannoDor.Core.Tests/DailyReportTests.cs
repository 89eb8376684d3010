using LannoDor.Client.Entities;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Enums.DailyReport;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports;
using LannoDor.Core.ViewModels.DailyReports.Modals;
using LannoDor.Core.ViewModels.DailyReports.Popovers;
using LannoDor.Core.ViewModels.DailyReports.Sections;
using LannoDor.Server;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace LannoDor.Core.Tests
{
    /// <summary>
    /// Daily reports are a paid-plan feature: each test but the free-plan one runs on a paid plan.
    /// </summary>
    public sealed class DailyReportTests : IDisposable
    {
        private const string Email = "demo@lannodor.test";
        private static readonly DateTime Wednesday = new(2024, 5, 8);
        private readonly Project _project = new() { Id = Guid.NewGuid(), AccountId = "1", Name = "Tower A" };
        private readonly List<IMvxViewModel> _shown = new();

        public DailyReportTests() => ServerHost.SetPlan(Email, "pro");

        public void Dispose() => ServerHost.SetPlan(Email, null);

        [Fact]
        public async Task ACreatedReportIsListedUnderItsWeek()
        {
            await using var app = await Start();
            var create = Load<CreateOrEditDailyReportViewModel, DailyReport>(new DailyReport { ProjectId = _project.Id });
            create.Date = Wednesday.AddHours(15);
            await create.SaveCommand.ExecuteAsync();

            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().ShowDailyReports(app.Resolve<IAccountService>(), _project);

            var week = Assert.Single(Assert.IsType<DailyReportListViewModel>(Assert.Single(_shown)).WeekGroups);
            Assert.Equal(new DateTime(2024, 5, 6), week.WeekStart);
            Assert.Equal(Wednesday, Assert.Single(week.DailyReports).Date);
        }

        [Fact]
        public async Task TheExactDateFilterKeepsOnlyThatDay()
        {
            await using var app = await Start();
            await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday);
            await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday.AddDays(1));
            var list = Load<DailyReportListViewModel, Project>(_project);
            await list.InitializeTask;
            var filter = Load<DailyReportListFilterViewModel, DailyReportListViewModel>(list);

            filter.IsExact = true;
            filter.Date = Wednesday;
            await filter.ApplyCommand.ExecuteAsync();

            Assert.Equal(Wednesday, Assert.Single(Assert.Single(list.WeekGroups).DailyReports).Date);
        }

        [Fact]
        public async Task AVisitorLeavingBeforeArrivingIsRefused()
        {
            await using var app = await Start();
            var report = await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday);
            var addition = Load<DailyReportAdditionViewModel, (DailyReport, DailyReportSection, Guid?)>((report, DailyReportSection.Visitors, null));
            var visitor = Assert.IsType<VisitorItemViewModel>(addition.Item);

            visitor.Arrival = Wednesday.AddHours(10);
            visitor.Departure = Wednesday.AddHours(9);
            await addition.SaveCommand.ExecuteAsync();

            Assert.Equal(Strings.daily_report_error_departure_before_arrival, addition.Error);
            Assert.Empty(Assert.Single(await app.Resolve<IDailyReportService>().GetReports(_project.Id)).Visitors);
        }

        [Fact]
        public async Task ADeliveryAddedWithNoTimeGetsTheDefaultTime()
        {
            await using var app = await Start();
            var report = await app.Resolve<IDailyReportService>().Create(_project.Id, Wednesday);
            var addition = Load<DailyReportAdditionViewModel, (DailyReport, DailyReportSection, Guid?)>((report, DailyReportSection.Deliveries, null));

            await addition.SaveCommand.ExecuteAsync();

            var delivery = Assert.Single(Assert.Single(await app.Resolve<IDailyReportService>().GetReports(_project.Id)).Deliveries);
            Assert.Equal(DailyReportService.DefaultTime(Wednesday).Date, delivery.Time?.Date);
        }

        [Fact]
        public async Task ApprovingMovesTheReportToApprovedAndRejectingWithoutACommentIsRefused()
        {
            await using var app = await Start();
            var service = app.Resolve<IDailyReportService>();
            var report = await service.Submit(await service.Create(_project.Id, Wednesday));

            var reject = Load<DailyReportApproveRejectViewModel, (DailyReport, bool)>((report, false));
            await reject.ConfirmCommand.ExecuteAsync();
            Assert.Equal(Strings.daily_report_error_comment_required, reject.Error);
            Assert.Equal(ReportStatus.Submitted, Assert.Single(await service.GetReports(_project.Id)).Status);

            await Load<DailyReportApproveRejectViewModel, (DailyReport, bool)>((report, true)).ConfirmCommand.ExecuteAsync();
            Assert.Equal(ReportStatus.Approved, Assert.Single(await service.GetReports(_project.Id)).Status);
        }

        [Fact]
        public async Task OnTheFreePlanOpeningDailyReportsShowsTheProAdScreen()
        {
            ServerHost.SetPlan(Email, null);
            await using var app = await Start();

            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().ShowDailyReports(app.Resolve<IAccountService>(), _project);

            Assert.IsType<DailyReportsProAdViewModel>(Assert.Single(_shown));
        }

        /// <summary>
        /// The app signed in, with the navigation and texts Setup adds and a presenter that
        /// records the view models shown.
        /// </summary>
        private async Task<ServerFixture> Start()
        {
            var app = await ServerFixture.StartAsync();
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxTextProvider>(new MvxResxTextProvider(Strings.ResourceManager));
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader(ioc));
            ioc.RegisterSingleton<IMvxViewDispatcher>(new MvxViewDispatcher(new RecordingPresenter(_shown)));
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(ioc));
            await app.Resolve<IAccountService>().SignIn(Email, "demo");
            return app;
        }

        private static TViewModel Load<TViewModel, TParameter>(TParameter parameter) where TViewModel : IMvxViewModel<TParameter> =>
            (TViewModel)Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), parameter);

        private class RecordingPresenter(List<IMvxViewModel> shown) : IMvxViewPresenter
        {
            public Task<bool> Show(MvxViewModelRequest request)
            {
                shown.Add(((MvxViewModelInstanceRequest)request).ViewModelInstance);
                return Task.FromResult(true);
            }

            public Task<bool> ChangePresentation(MvxPresentationHint hint) => Task.FromResult(true);

            public Task<bool> Close(IMvxViewModel toClose) => Task.FromResult(true);
        }
    }
}
