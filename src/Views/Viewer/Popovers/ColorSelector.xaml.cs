/*
 * Code-behind for the color selector popover control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class ColorSelector : UserControl
    {
        public ColorSelector()
        {
            InitializeComponent();
        }
    }
}
