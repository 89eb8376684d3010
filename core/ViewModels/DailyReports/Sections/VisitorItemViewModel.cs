/*
 * Wraps a visitor entry's arrival and departure times for editing, and gives the limits a time
 * picker may use. Arrival may run from the report date up to the departure, or up to the day's
 * last minute when no departure is set. Departure may run from the arrival to that last minute.
 * Each setter also raises the other time's limit, so bound pickers refresh them.
 */
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.DailyReports.Sections
{
    /// <summary>
    /// A visitor arrives and leaves within the report's day, and leaves after arriving.
    /// </summary>
    public class VisitorItemViewModel : ReportItemViewModel<VisitorItem>
    {
        public VisitorItemViewModel(VisitorItem entity, DateTime reportDate) : base(entity, reportDate)
        {
        }

        public DateTime? Arrival
        {
            get => Entity.Arrival;
            set
            {
                Entity.Arrival = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(MinimumDepartureDate));
            }
        }

        public DateTime? Departure
        {
            get => Entity.Departure;
            set
            {
                Entity.Departure = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(MaximumArrivalDate));
            }
        }

        public DateTime? MinimumArrivalDate => ReportDate;

        public DateTime? MaximumArrivalDate => Departure ?? MaximumDepartureDate;

        public DateTime? MinimumDepartureDate => Arrival;

        /// <summary>
        /// For a report date of 00:00 on the 3rd, this is 23:59 on the 3rd.
        /// </summary>
        public DateTime? MaximumDepartureDate => ReportDate.AddDays(1).AddMinutes(-1);

        public void SetDefaultArrivalTime() => Arrival = Clamp(DailyReportService.DefaultTime(ReportDate), MinimumArrivalDate, MaximumArrivalDate);

        /// <summary>
        /// With no arrival set, the lower limit falls back to the report date, so the default is
        /// kept inside the whole day.
        /// </summary>
        public void SetDefaultDepartureTime() =>
            Departure = Clamp(DailyReportService.DefaultTime(ReportDate), MinimumDepartureDate ?? MinimumArrivalDate, MaximumDepartureDate);

        /// <summary>
        /// The minimum is checked first, and a null limit compares false and is skipped. For
        /// example, a default of 08:00 with an arrival of 09:30 gives 09:30.
        /// </summary>
        private static DateTime Clamp(DateTime time, DateTime? minimum, DateTime? maximum) =>
            minimum > time ? minimum.Value : maximum < time ? maximum.Value : time;
    }
}
