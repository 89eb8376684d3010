/*
 * Code-behind for the daily report detail menu popover: it builds its XAML content and implements
 * IRelativeBelowOf and IRelativeAlignWithRightOf, adding no members.
 */
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Popovers;

namespace LannoDor.Views.DailyReports.Popovers
{
    /// <summary>
    /// Logique d'interaction pour DailyReportDetailMenuView.xaml
    /// </summary>
    public partial class DailyReportDetailMenuView : IRelativeBelowOf, IRelativeAlignWithRightOf
    {
        public DailyReportDetailMenuView()
        {
            InitializeComponent();
        }
    }
}
