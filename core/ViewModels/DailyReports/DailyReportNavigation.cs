using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.DailyReports
{
    public static class DailyReportNavigation
    {
        /// <summary>
        /// Opens the project's daily reports, a paid-plan feature: on the free plan the upsell
        /// page shows instead.
        /// </summary>
        public static async Task<bool> ShowDailyReports(this IMvxNavigationService navigation, IAccountService accountService, Project project) =>
            await accountService.HasPaidPlanAsync()
                ? await navigation.Navigate<DailyReportListViewModel, Project>(project)
                : await navigation.Navigate<DailyReportsProAdViewModel>();
    }
}
