/*
 * Keeps a project's daily reports on the service with a copy of each in the local repository, and
 * falls back to that copy when the service can't be reached. Create, Save, Submit and Review all
 * end in Put, which writes to the service and stores what the service returns. Save and Submit
 * first pass the report through Checked, which refuses read-only reports, moves entry times onto
 * the report's day and checks visitor times.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Enums.DailyReport;
using LannoDor.Core.Models;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Services
{
    public class DailyReportService : IDailyReportService
    {
        private const string Collection = "daily-reports";
        /// <summary>
        /// Create gives a new report one empty weather reading per hour listed, six in all from
        /// 7:00 to 17:00 on its day.
        /// </summary>
        private static readonly int[] WeatherHours = { 7, 9, 11, 13, 15, 17 };

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;

        public DailyReportService(ApiClient client, EntityRepository repository)
        {
            _client = client;
            _repository = repository;
        }

        /// <summary>
        /// The report's day at the current time of day, to the minute.
        /// </summary>
        public static DateTime DefaultTime(DateTime reportDate) =>
            reportDate.Date.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute);

        public async Task<List<DailyReport>> GetReports(Guid projectId, DailyReportFilters filters = null)
        {
            List<DailyReport> reports;
            try
            {
                reports = await _client.GetList<DailyReport>(Collection, default, ("projectId", projectId));
                // All fetched reports are saved inside one RunInTransaction call.
                _repository.RunInTransaction(() => reports.ForEach(r => _repository.Save(r.Id, r)));
            }
            catch (HttpRequestException e) when (e.StatusCode == null)
            {
                // Only a failure without an HTTP status, such as no network, reads the stored
                // copies; a status error from the service is thrown on.
                reports = _repository.GetAll<DailyReport>().Where(r => r.ProjectId == projectId).ToList();
            }

            // With no filters every report is kept; the list is always newest date first.
            return reports.Where(r => filters?.Matches(r.Date) ?? true).OrderByDescending(r => r.Date).ToList();
        }

        public Task<DailyReport> Create(Guid projectId, DateTime date) => Put(new DailyReport
        {
            Id = Guid.NewGuid(),
            ProjectId = projectId,
            Date = date.Date,
            Weather = WeatherHours.Select(h => new WeatherReading { Time = date.Date.AddHours(h) }).ToList()
        });

        public Task<DailyReport> Save(DailyReport report) => Put(Checked(report));

        public async Task Delete(DailyReport report)
        {
            // The service delete comes first, so if it throws the local copy stays.
            await _client.Delete($"api/{Collection}/{report.Id}");
            _repository.Delete<DailyReport>(report.Id);
        }

        public Task<DailyReport> Submit(DailyReport report)
        {
            // Checked runs on a clone, so the caller's report keeps its status and times if
            // checking or the put fails.
            var submitted = Checked(report.Clone());
            submitted.Status = ReportStatus.Submitted;
            return Put(submitted);
        }

        public Task<DailyReport> Review(DailyReport report, bool approve, string comment)
        {
            // Only a submitted report can be reviewed, and a rejection needs a non-blank comment;
            // the comment is stored trimmed, and null stays null.
            if (report.Status != ReportStatus.Submitted)
                throw new InvalidOperationException("daily_report_error_not_submitted");
            if (!approve && string.IsNullOrWhiteSpace(comment))
                throw new InvalidOperationException("daily_report_error_comment_required");
            var reviewed = report.Clone();
            reviewed.Status = approve ? ReportStatus.Approved : ReportStatus.Rejected;
            reviewed.ReviewComment = comment?.Trim();
            return Put(reviewed);
        }

        private static DailyReport Checked(DailyReport report)
        {
            // Submitted and approved reports are read only, while rejected ones can be edited
            // again.
            if (report.Status is ReportStatus.Submitted or ReportStatus.Approved)
                throw new InvalidOperationException("daily_report_error_read_only");
            // Times are kept on the report's day, also when the report moved to another day.
            report.Weather.ForEach(w => w.Time = OnDay(report, w.Time).Value);
            // Null delivery and visitor times stay null here.
            report.Deliveries.ForEach(d => d.Time = OnDay(report, d.Time));
            report.Visitors.ForEach(v => (v.Arrival, v.Departure) = (OnDay(report, v.Arrival), OnDay(report, v.Departure)));
            // Compared after the move, so only times of day count; a null on either side never
            // fails the check.
            if (report.Visitors.Any(v => v.Arrival > v.Departure))
                throw new InvalidOperationException("daily_report_error_departure_before_arrival");
            // Deliveries still without a time get the current time of day on the report's date.
            foreach (var delivery in report.Deliveries.Where(d => d.Time == null))
                delivery.Time = DefaultTime(report.Date);
            return report;
        }

        /// <summary>
        /// Keeps the time of day and replaces the date, e.g. 14:05 on any day becomes 14:05 on the
        /// report's date.
        /// </summary>
        private static DateTime? OnDay(DailyReport report, DateTime? time) => time == null ? null : report.Date.Date + time.Value.TimeOfDay;

        private async Task<DailyReport> Put(DailyReport report)
        {
            // The service's answer, not the report sent, is stored and returned.
            var saved = await _client.Put(Collection, report.Id.ToString(), report);
            _repository.Save(saved.Id, saved);
            return saved;
        }
    }
}
