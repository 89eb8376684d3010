/*
 * Maps a document's DownloadStatus to a status indicator template, with one settable template for
 * each active state and an empty one for Unknown.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class DocumentDownloadStatusTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Private and created once per selector, so an Unknown status renders an empty template
        /// instead of a null one.
        /// </summary>
        private DataTemplate EmptyTemplate { get; } = new();
        public DataTemplate IsDownloadedTemplate { get; set; }
        public DataTemplate IsDownloadInProgressTemplate { get; set; }
        public DataTemplate IsDownloadPendingTemplate { get; set; }
        public DataTemplate IsDownloadInErrorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // An item that is not a DownloadStatus, null included, is treated as Unknown and so
            // gets EmptyTemplate. Enum values without a listed case reach the base selector.
            var status = item as DownloadStatus? ?? DownloadStatus.Unknown;

            return status switch
            {
                DownloadStatus.Unknown => EmptyTemplate,
                DownloadStatus.IsDownloadPending => IsDownloadPendingTemplate,
                DownloadStatus.IsDownloadInProgress => IsDownloadInProgressTemplate,
                DownloadStatus.IsDownloaded => IsDownloadedTemplate,
                DownloadStatus.IsDownloadInError => IsDownloadInErrorTemplate,
                _ => base.SelectTemplate(item, container),
            };
        }
    }
}
