/*
 * Maps an IssueHistoryEvent to the icon template for an issue history entry. Several status
 * changes share one icon, and events outside the listed status changes get the generic
 * IssueHistory icon.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.IssueTracking;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class IssueHistoryEventToIconDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate IssueHistory { get; set; }
        public DataTemplate IssueHistoryCreated { get; set; }
        public DataTemplate IssueHistoryAccepted { get; set; }
        public DataTemplate IssueHistoryCompleted { get; set; }
        public DataTemplate IssueHistoryClosed { get; set; }
        public DataTemplate IssueHistoryPulledBack { get; set; }
        public DataTemplate IssueHistoryRejected { get; set; }
        public DataTemplate IssueHistoryRetracted { get; set; }
        public DataTemplate IssueHistorySentBack { get; set; }
        public DataTemplate IssueHistoryReopened { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The direct cast throws for null or for any item that is not an IssueHistoryEvent, so
            // the binding must supply one. An enum value without a case still reaches the default
            // branch.
            var subject = (IssueHistoryEvent)item;

            switch (subject)
            {
                case IssueHistoryEvent.IssueStatusChangedToNew:
                    return IssueHistoryCreated;
                case IssueHistoryEvent.IssueStatusChangedToCompleted:
                    return IssueHistoryCompleted;
                // Fixed and Returned both use the sent-back icon.
                case IssueHistoryEvent.IssueStatusChangedToFixed:
                case IssueHistoryEvent.IssueStatusChangedToReturned:
                    return IssueHistorySentBack;
                // The template names do not match the event names one to one: Inreview shows
                // IssueHistoryPulledBack, Unresolved and Reassigned show IssueHistoryAccepted,
                // Withdrawn shows IssueHistoryRetracted, and Reviewed shows IssueHistoryReopened.
                case IssueHistoryEvent.IssueStatusChangedToInreview:
                    return IssueHistoryPulledBack;
                case IssueHistoryEvent.IssueStatusChangedToRejected:
                    return IssueHistoryRejected;
                case IssueHistoryEvent.IssueStatusChangedToUnresolved:
                case IssueHistoryEvent.IssueStatusChangedToReassigned:
                    return IssueHistoryAccepted;
                case IssueHistoryEvent.IssueStatusChangedToWithdrawn:
                    return IssueHistoryRetracted;
                case IssueHistoryEvent.IssueStatusChangedToClosed:
                    return IssueHistoryClosed;
                case IssueHistoryEvent.IssueStatusChangedToReviewed:
                    return IssueHistoryReopened;
                // Any other event gets the generic IssueHistory icon, including values that have
                // no case here.
                default:
                    return IssueHistory;
            }
        }
    }

}
