/*
 * Code-behind for the bottom buttons view; it only loads its XAML.
 */
namespace LannoDor.Views.Viewer
{
    public partial class BottomButtonsView
    {
        public BottomButtonsView()
        {
            InitializeComponent();
        }
    }
}
