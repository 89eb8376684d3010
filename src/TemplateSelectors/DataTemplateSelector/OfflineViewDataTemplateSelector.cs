/*
 * Chooses the template for an offline browse entry by its view model type, with separate templates
 * for folders, documents and favorites. Unmatched items fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
	public class OfflineViewDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
	{
		public System.Windows.DataTemplate FolderDataTemplate { get; set; }
		public DataTemplate DocumentDataTemplate { get; set; }
		public DataTemplate FavoriteDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(
			object item,
			DependencyObject container)
		{
			if (item is OfflineFolderItemViewModel)
			{
				return this.FolderDataTemplate;
			}
			else if (item is OfflineDocumentItemViewModel)
			{
				return this.DocumentDataTemplate;
			}
			else if (item is OfflineFavoriteItemViewModel)
			{
				return this.FavoriteDataTemplate;
			}

			// Null items also end up here, because the is checks fail on null.
			return base.SelectTemplate(item, container);
		}
	}
}
