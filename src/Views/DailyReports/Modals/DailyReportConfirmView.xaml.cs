/*
 * Code-behind for the daily report confirm modal, which only builds its XAML content and has no
 * logic of its own.
 */
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Modals;

namespace LannoDor.Views.DailyReports.Modals
{
    /// <summary>
    /// Interaction logic for DailyReportConfirmView.xaml
    /// </summary>
    public partial class DailyReportConfirmView
    {
        public DailyReportConfirmView()
        {
            InitializeComponent();
        }
    }
}
