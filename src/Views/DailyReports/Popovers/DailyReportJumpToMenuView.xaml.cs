/*
 * Code-behind for the daily report jump-to menu popover: it builds its XAML content and implements
 * IRelativeBelowOf and IRelativeAlignWithRightOf, adding no members.
 */
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Popovers;

namespace LannoDor.Views.DailyReports.Popovers
{
    /// <summary>
    /// Logique d'interaction pour DailyReportJumpToMenuView.xaml
    /// </summary>
    public partial class DailyReportJumpToMenuView : IRelativeBelowOf, IRelativeAlignWithRightOf
    {
        public DailyReportJumpToMenuView()
        {
            InitializeComponent();
        }
    }
}
