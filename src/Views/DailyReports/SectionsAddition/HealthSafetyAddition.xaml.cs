/*
 * Health and safety entry row for a daily report that only builds its XAML content.
 */
using System.Windows.Controls;

namespace LannoDor.Views.DailyReports.SectionsAddition
{
    /// <summary>
    /// Interaction logic for HealthSafetyAddition.xaml
    /// </summary>
    public partial class HealthSafetyAddition : UserControl
    {
        public HealthSafetyAddition()
        {
            InitializeComponent();
        }
    }
}
