/*
 * Code-behind for the issues export modal, typed to IssuesExportViewModel; its constructor only
 * loads the layout declared in XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using System.Windows.Controls;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssuesExportView.xaml
    /// </summary>
    public partial class IssuesExportView : MvxWpfView<IssuesExportViewModel>
    {
        public IssuesExportView()
        {
            // Creates the controls declared in the XAML for the export options.
            InitializeComponent();
        }
    }
}
