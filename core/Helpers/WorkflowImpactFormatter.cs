using System.Globalization;

namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// Texts of a workflow's cost impact (an amount in the current culture's currency) and schedule
    /// impact (days).
    /// </summary>
    public static class WorkflowImpactFormatter
    {
        public static string Format(decimal value, bool isCurrency, Func<string, string> getText) =>
            isCurrency
                ? value.ToString("C", CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, getText("workflow_impact_days"), value.ToString("0.##", CultureInfo.CurrentCulture));

        public static string Placeholder(bool isCurrency, Func<string, string> getText) =>
            getText(isCurrency ? "workflow_cost_impact" : "workflow_schedule_impact");

        /// <summary>
        /// Reads a typed amount or number of days, ignoring a currency symbol and unit words.
        /// </summary>
        public static bool TryParse(string text, out decimal parsed)
        {
            var number = new string((text ?? "").Where(c => char.IsDigit(c) || c is '.' or ',' or '-').ToArray());
            return decimal.TryParse(number, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed)
                   || decimal.TryParse(number, NumberStyles.Number, CultureInfo.InvariantCulture, out parsed);
        }
    }
}
