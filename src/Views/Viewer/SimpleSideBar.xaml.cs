/*
 * Code-behind for the simple side bar control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Views.Viewer
{
    public partial class SimpleSideBar : UserControl
    {
        public SimpleSideBar()
        {
            InitializeComponent();
        }
    }
}
