/*
 * Workforce entry row for a daily report that only builds its XAML content.
 */
using System.Windows.Controls;

namespace LannoDor.Views.DailyReports.SectionsAddition
{
    /// <summary>
    /// Interaction logic for WorkforceAddition.xaml
    /// </summary>
    public partial class WorkforceAddition : UserControl
    {
        public WorkforceAddition()
        {
            InitializeComponent();
        }
    }
}
