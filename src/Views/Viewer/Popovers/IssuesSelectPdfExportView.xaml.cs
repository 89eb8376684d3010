/*
 * Code-behind for the IssuesSelectPdfExportViewModel popover that only loads its XAML and declares
 * the IHorizontalCenterPopup and IRelativeBelowOf placement interfaces.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class IssuesSelectPdfExportView : MvxWpfView<IssuesSelectPdfExportViewModel>, IHorizontalCenterPopup,
        IRelativeBelowOf
    {
        public IssuesSelectPdfExportView()
        {
            InitializeComponent();
        }
    }
}
