/*
 * Observations entry row for a daily report that only builds its XAML content.
 */
using System.Windows.Controls;

namespace LannoDor.Views.DailyReports.SectionsAddition
{
    /// <summary>
    /// Interaction logic for ObservationsAddition.xaml
    /// </summary>
    public partial class ObservationsAddition : UserControl
    {
        public ObservationsAddition()
        {
            InitializeComponent();
        }
    }
}
