/*
 * Equipment entry row for a daily report that only builds its XAML content.
 */
using System.Windows.Controls;

namespace LannoDor.Views.DailyReports.SectionsAddition
{
    /// <summary>
    /// Interaction logic for EquipmentAddition.xaml
    /// </summary>
    public partial class EquipmentAddition : UserControl
    {
        public EquipmentAddition()
        {
            InitializeComponent();
        }
    }
}
