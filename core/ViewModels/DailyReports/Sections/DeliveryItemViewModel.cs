/*
 * Adds a delivery time to the generic row view model, writing it straight to the delivery entity.
 */
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.DailyReports.Sections
{
    public class DeliveryItemViewModel : ReportItemViewModel<DeliveryItem>
    {
        public DeliveryItemViewModel(DeliveryItem entity, DateTime reportDate) : base(entity, reportDate)
        {
        }

        public DateTime? Time
        {
            get => Entity.Time;
            set
            {
                Entity.Time = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The default comes from the service's DefaultTime for the report's day. It goes through
        /// the Time setter, so bound views are notified.
        /// </summary>
        public void SetDefaultTime() => Time = DailyReportService.DefaultTime(ReportDate);
    }
}
