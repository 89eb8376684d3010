/*
 * Picks a list template by the runtime type of the item: folders, documents and projects each get
 * their own optional template, and other items go to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
	public class ListViewDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
	{
		public System.Windows.DataTemplate? FolderDataTemplate { get; set; }
		public DataTemplate? DocumentDataTemplate { get; set; }
		public DataTemplate? ProjectDataTemplate { get; set; }

		public override DataTemplate? SelectTemplate(object item,
			DependencyObject container)
		{
			// The checks run in order, so an item that matches more than one of these types gets
			// the first match.
			if (item is FolderItemViewModel)
			{
				return this.FolderDataTemplate;
			}
			else if (item is DocumentItemViewModel)
			{
				return this.DocumentDataTemplate;
			}
			else if (item is ProjectViewModel)
			{
				return this.ProjectDataTemplate;
			}

			return base.SelectTemplate(item, container);
		}
	}
}
