/*
 * A workforce row of a daily report; its text gives company, trade, then workers times hours, as
 * "4 × 7.5 h".
 */
namespace LannoDor.Client.Entities.DailyReport
{
    public class WorkforceItem : ReportItem
    {
        public string Company { get; set; }
        public string Trade { get; set; }
        public int Workers { get; set; }
        public double Hours { get; set; }

        public override string ToString() => $"{Company} · {Trade} · {Workers} × {Hours:0.#} h";
    }
}
