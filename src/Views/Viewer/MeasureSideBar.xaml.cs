/*
 * Code-behind for the measure side bar; it only loads its XAML.
 */
namespace LannoDor.Views.Viewer
{
    public partial class MeasureSideBar
    {
        public MeasureSideBar()
        {
            InitializeComponent();
        }
    }
}
