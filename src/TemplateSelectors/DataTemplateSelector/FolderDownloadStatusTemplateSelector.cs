/*
 * Works like the document download status selector but for folders, and shows only two visible
 * states: downloaded or busy.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class FolderDownloadStatusTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Created once per selector so that an Unknown status renders as an empty template.
        /// </summary>
        private DataTemplate EmptyTemplate { get; } = new();
        public DataTemplate IsDownloadedTemplate { get; set; }
        public DataTemplate IsDownloadInProgressTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var status = item as DownloadStatus? ?? DownloadStatus.Unknown;

            // Pending, in-progress and error states all share the in-progress template. An item
            // that is not a DownloadStatus, null included, counts as Unknown.
            return status switch
            {
                DownloadStatus.Unknown => EmptyTemplate,
                DownloadStatus.IsDownloaded => IsDownloadedTemplate,
                DownloadStatus.IsDownloadPending or DownloadStatus.IsDownloadInProgress or DownloadStatus.IsDownloadInError => IsDownloadInProgressTemplate,
                _ => base.SelectTemplate(item, container)
            };
        }
    }
}
