/*
 * Code-behind for the daily report approve/reject modal, which only builds its XAML content and
 * has no logic of its own.
 */
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Modals;

namespace LannoDor.Views.DailyReports.Modals
{
    /// <summary>
    /// Interaction logic for DailyReportApproveRejectView.xaml
    /// </summary>
    public partial class DailyReportApproveRejectView
    {
        public DailyReportApproveRejectView()
        {
            InitializeComponent();
        }
    }
}
