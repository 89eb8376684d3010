/*
 * Delivery entry row for a daily report whose only logic fills in a default time when its time
 * picker opens.
 */
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Sections;

namespace LannoDor.Views.DailyReports.SectionsAddition
{
    /// <summary>
    /// Interaction logic for DeliveryAddition.xaml
    /// </summary>
    public partial class DeliveryAddition : UserControl
    {
        public DeliveryAddition()
        {
            InitializeComponent();
        }

        private void Time_PickerOpening(object sender, System.EventArgs e)
        {
            // Acts only when the DataContext is a DeliveryItemViewModel with no time yet, so an
            // existing time is never overwritten.
            if (DataContext is DeliveryItemViewModel viewModel && !viewModel.Entity.Time.HasValue)
                viewModel.SetDefaultTime();
        }
    }
}
