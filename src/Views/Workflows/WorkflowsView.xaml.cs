/*
 * Code-behind for the workflow list: a click on a row runs SelectionChangedCommand with the row's
 * data item, and the group-by dropdown resets its toggle button when an option is chosen or the
 * popup closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Enums;
using LannoDor.Core.Interfaces;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Core.Extensions;
using LannoDor.Core.Helpers;

namespace LannoDor.Views.Workflows
{
	[MvxContentPresentation]
	public partial class WorkflowsView : MvxWpfView<WorkflowsViewModel>
	{
		public WorkflowsView()
		{
			InitializeComponent();
			// Passing true runs the handler even after the row or a child control has already
			// marked the mouse-up as handled.
			WorkflowList.AddHandler(
				UIElement.MouseLeftButtonUpEvent,
				new MouseButtonEventHandler(WorkflowList_MouseLeftButtonUp),
				true);
		}

		private void WorkflowList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			DependencyObject origin = e.OriginalSource as DependencyObject;

			// Walks up from the clicked element to its ListViewItem; reaching a button first
			// returns, so clicks on buttons inside a row do not select it.
			while (origin != null && !(origin is ListViewItem))
			{
				if (origin is System.Windows.Controls.Primitives.ButtonBase)
				{
					return;
				}

				// Visuals use the visual parent; other elements, such as text content, fall back
				// to the logical parent.
				origin = origin is System.Windows.Media.Visual
					? System.Windows.Media.VisualTreeHelper.GetParent(origin)
					: LogicalTreeHelper.GetParent(origin);
			}

			// Nothing runs if no row was found or its DataContext is null.
			if (origin is ListViewItem item && item.DataContext is { } data)
			{
				ViewModel?.SelectionChangedCommand?.ExecuteIfPossible(data);
			}
		}


		private void GroupByOption_Click(object sender, RoutedEventArgs e)
		{
			// Unchecks the toggle before running the command with the clicked option's
			// IDropdownItem, which is null for any other data context.
			GroupByButton.IsChecked = false;
			ViewModel?.SelectGroupByCommand?.ExecuteIfPossible((sender as FrameworkElement)?.DataContext as IDropdownItem);
		}

		private void GroupByPopup_Closed(object sender, EventArgs e)
		{
			GroupByButton.IsChecked = false;
		}
	}
}
