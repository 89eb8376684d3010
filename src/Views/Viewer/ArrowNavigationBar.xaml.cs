/*
 * Code-behind for the arrow navigation bar; it only loads its XAML.
 */
namespace LannoDor.Views.Viewer
{
    public partial class ArrowNavigationBar
    {
        public ArrowNavigationBar()
        {
            InitializeComponent();
        }
    }
}
