/*
 * An observation row of a daily report; its text is the description.
 */
namespace LannoDor.Client.Entities.DailyReport
{
    public class ObservationItem : ReportItem
    {
        public string Description { get; set; }

        public override string ToString() => Description;
    }
}
