/*
 * Code-behind for the issue impact selection modal, an MvvmCross WPF view typed to
 * IssueSelectImpactViewModel with no logic of its own.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueSelectImpactView.xaml
    /// </summary>
    public partial class IssueSelectImpactView : MvxWpfView<IssueSelectImpactViewModel> {
        public IssueSelectImpactView()
        {
            // Loads the XAML layout whose bindings target the impact view model.
            InitializeComponent();
        }
    }
}
