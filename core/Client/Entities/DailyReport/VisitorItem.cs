/*
 * A visitor row of a daily report; its text gives name, company, and short arrival and departure
 * times, blank when unset.
 */
namespace LannoDor.Client.Entities.DailyReport
{
    public class VisitorItem : ReportItem
    {
        public string Name { get; set; }
        public string Company { get; set; }
        public DateTime? Arrival { get; set; }
        public DateTime? Departure { get; set; }

        public override string ToString() => $"{Name} · {Company} · {Arrival:t}–{Departure:t}";
    }
}
