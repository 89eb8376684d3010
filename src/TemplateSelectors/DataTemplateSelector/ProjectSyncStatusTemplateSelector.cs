/*
 * Turns a boxed SyncState into the template for that sync status, with one template per state,
 * except that NotYetStarted shares the in-progress template.
 */
using System.Windows;
using LannoDor.Core.Interfaces;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
	public class ProjectSyncStatusTemplateSelector
		: System.Windows.Controls.DataTemplateSelector
	{
		public System.Windows.DataTemplate CompletedState { get; set; }
		public DataTemplate InErrorState { get; set; }
		public DataTemplate InProgressState { get; set; }
		public DataTemplate OfflineState { get; set; }
		public DataTemplate UnknownState { get; set; }

		public override DataTemplate SelectTemplate(
			object item,
			DependencyObject container)
		{
			if (item is SyncState)
			{
				switch ((SyncState) item)
				{
					case SyncState.Completed:
						return this.CompletedState;
					case SyncState.InError:
						return this.InErrorState;
					case SyncState.InProgress:
					// NotYetStarted falls through to InProgress, so a sync that has not begun is
					// shown as running.
					case SyncState.NotYetStarted:
						return this.InProgressState;
					case SyncState.Offline:
						return this.OfflineState;
					case SyncState.Unknown:
						return this.UnknownState;
				}
			}

			// SyncState values not listed in the switch also end up here, as do null and other
			// item types.
			return base.SelectTemplate(item, container);
		}
	}
}
