/*
 * An equipment row; hours show at most one decimal, so 2 prints "2" and 2.5 "2.5".
 */
namespace LannoDor.Client.Entities.DailyReport
{
    public class EquipmentItem : ReportItem
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
        public double Hours { get; set; }

        public override string ToString() => $"{Name} · {Quantity} × {Hours:0.#} h";
    }
}
