/*
 * Chooses the row template in a comparison picker: CompareItemViewModel items are revisions, and
 * SelectableDownloadableItemViewModel items are split by ItemType into documents and folders.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class CompareSelectionDataTemplate : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate FolderTemplate { get; set; }
        public DataTemplate DocumentTemplate { get; set; }
        public DataTemplate RevisionTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            if (item is CompareItemViewModel)
            {
                return RevisionTemplate;
            }

            // Any other item type gets no template, so nothing is rendered for it.
            if (!(item is SelectableDownloadableItemViewModel selectableDownloadableItemViewModel))
            {
                return null;
            }

            // Favorites are not shown here, and returning null leaves the row without a template.
            if (selectableDownloadableItemViewModel.ItemType == ItemType.Favorite)
            {
                return null;
            }

            if (selectableDownloadableItemViewModel.ItemType == ItemType.Document)
            {
                return DocumentTemplate;
            }

            // Any remaining ItemType, Folder included, lands here, because Favorite and Document
            // were handled above.
            return FolderTemplate;
        }
    }
}
