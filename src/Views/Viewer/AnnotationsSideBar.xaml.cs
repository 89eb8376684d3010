/*
 * Code-behind for the annotations side bar; it only loads its XAML.
 */
namespace LannoDor.Views.Viewer
{
    public partial class AnnotationsSideBar
    {
        public AnnotationsSideBar()
        {
            InitializeComponent();
        }
    }
}
