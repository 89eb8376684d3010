using LannoDor.Client.Entities.DailyReport;
using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// Asks the open daily report to scroll to a section and expand it.
    /// </summary>
    public class DailyReportScrollToMessage : MvxMessage
    {
        public DailyReportScrollToMessage(object sender, DailyReportSection section) : base(sender)
        {
            Section = section;
        }

        public DailyReportSection Section { get; }
    }
}
