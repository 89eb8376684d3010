/*
 * Code-behind for the workflows pro ad screen, marked for MvvmCross content presentation; its
 * constructor only loads its XAML layout.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Core.Extensions;

namespace LannoDor.Views.Workflows
{
	[MvxContentPresentation]
	public partial class WorkflowsProAdView : MvxWpfView<WorkflowsProAdViewModel>
	{
		public WorkflowsProAdView()
		{
			InitializeComponent();
		}
	}
}
