/*
 * A health and safety row of a daily report; its text is the description.
 */
namespace LannoDor.Client.Entities.DailyReport
{
    public class HealthSafetyItem : ReportItem
    {
        public string Description { get; set; }

        public override string ToString() => Description;
    }
}
