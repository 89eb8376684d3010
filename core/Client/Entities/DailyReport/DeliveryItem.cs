/*
 * A delivery row of a daily report; its text gives short time, supplier and description.
 */
namespace LannoDor.Client.Entities.DailyReport
{
    public class DeliveryItem : ReportItem
    {
        public string Supplier { get; set; }
        public string Description { get; set; }
        public DateTime? Time { get; set; }

        public override string ToString() => $"{Time:t} {Supplier} · {Description}";
    }
}
