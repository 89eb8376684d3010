/*
 * Switches a folder between list and thumbnail layouts from a boxed bool: true gives
 * ListViewTemplate and false gives ThumbnailViewTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MvvmCross;
using LannoDor.Logging;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    internal class FolderModeListViewSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate ListViewTemplate { get; set; }
        public DataTemplate ThumbnailViewTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                try
                {
                    // The cast throws for any item that is not a bool. The exception is logged as
                    // a warning through the logger factory resolved from the IoC container, and
                    // selection falls back to the base selector.
                    return (bool)item ? ListViewTemplate : ThumbnailViewTemplate;
                }
                catch (Exception exception)
                {
                    var logger = Mvx.IoCProvider.Resolve<Logging.ILoggerFactory>().GetLogger<FolderModeListViewSelector>();
                    logger.Warn(exception, "Failed to select template for folder list view");
                }
            }
            
            // Reached for null items and after a failed cast.
            return base.SelectTemplate(item, container);
        }
    }
}
