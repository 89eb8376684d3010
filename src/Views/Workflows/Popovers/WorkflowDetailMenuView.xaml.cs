/*
 * Code-behind for the workflow detail menu popover; it loads its XAML and lists IRelativeBelowOf
 * and IRelativeAlignWithRightOf without adding members.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Workflows.Popovers;

namespace LannoDor.Views.Workflows.Popovers
{
	public partial class WorkflowDetailMenuView : MvxWpfView<WorkflowDetailMenuViewModel>, IRelativeBelowOf, IRelativeAlignWithRightOf
	{
		public WorkflowDetailMenuView()
		{
			InitializeComponent();
		}
	}
}
