/*
 * Code-behind for the page-count navigation control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace LannoDor.Views.Viewer
{
    public partial class PageCountNavigationControl : UserControl
    {
        public PageCountNavigationControl()
        {
            InitializeComponent();
        }
    }
}
