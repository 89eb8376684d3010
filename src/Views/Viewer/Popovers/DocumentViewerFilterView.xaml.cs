/*
 * Filter popover that builds its content in code once a view model arrives, placing an issues
 * filter, a takeoffs filter and, when available, a workflow pin filter into three named grids from
 * the XAML. All three child views share models taken from this view's own view model.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Views.IssueTracking.Modals;
using LannoDor.Views.takeoffs;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    /// <summary>
    /// Interaction logic for DocumentViewerFilterView.xaml
    /// </summary>
    public partial class DocumentViewerFilterView : MvxWpfView<DocumentViewerFilterViewModel>, IRelativeBelowOf,
        IRelativeAlignWithLeftOf
    {
        /// <summary>
        /// Child views created in OnDataContextChanged; they stay null until a non-null view model
        /// is set.
        /// </summary>
        private IssuesFilterView _issuesView;
        private TakeoffsFilterView _takeoffsView;
        private WorkflowPinFilterView _workflowPinView;

        public DocumentViewerFilterView()
        {
            InitializeComponent();
            // The child views cannot be built in the constructor because the view model is not yet
            // available there.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The presenter clears the DataContext when the popover closes.
            if (ViewModel == null) return;

            _issuesView = new IssuesFilterView();
            // The whole view model is cast, so it must be an IssuesFilterViewModel at runtime or
            // this line throws InvalidCastException.
            _issuesView.ViewModel = (IssuesFilterViewModel)ViewModel;
            IssuesFilterViewGrid.Children.Add(_issuesView);

            _takeoffsView = new TakeoffsFilterView();
            _takeoffsView.ViewModel = ViewModel.TakeoffsFilterViewModel;
            TakeoffFilterViewGrid.Children.Add(_takeoffsView);

            // The workflow pin filter is optional; when its model is null the
            // WorkflowPinFilterViewGrid is left empty.
            if (ViewModel.WorkflowPinFilterViewModel != null)
            {
                _workflowPinView = new WorkflowPinFilterView();
                _workflowPinView.ViewModel = ViewModel.WorkflowPinFilterViewModel;
                WorkflowPinFilterViewGrid.Children.Add(_workflowPinView);
            }
        }
    }
}
