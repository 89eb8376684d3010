/*
 * Popup that wraps an IssuesFilterView: whenever its DataContext changes, it builds a new
 * IssuesFilterView, gives it this popup's own view model and places it in the IssuesFilterViewGrid
 * element from the XAML. The class also implements IRelativeBelowOf and IHorizontalCenterPopup.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using System.Windows.Controls;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssuesListFilterView.xaml
    /// </summary>
    public partial class IssuesListFilterView : MvxWpfView<IssuesListFilterViewModel>, IRelativeBelowOf, IHorizontalCenterPopup
    {
        /// <summary>
        /// Holds the most recently created inner filter view; each DataContext change replaces this
        /// reference.
        /// </summary>
        private IssuesFilterView _issuesView;

        public IssuesListFilterView()
        {
            InitializeComponent();

            // Subscribes after InitializeComponent, so IssuesFilterViewGrid exists by the time the
            // handler runs.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A new inner view is created on every DataContext change and added to the grid
            // without removing earlier children.
            _issuesView = new IssuesFilterView();
            // The cast works only when the bound view model object is also an
            // IssuesFilterViewModel; another type throws InvalidCastException, and null passes
            // through as null.
            _issuesView.ViewModel = (IssuesFilterViewModel)base.ViewModel;
            this.IssuesFilterViewGrid.Children.Add(_issuesView);
        }
    }
}
