/*
 * Code-behind for the toast view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace LannoDor.Views.Viewer
{
    public partial class ToastView : UserControl
    {
        public ToastView()
        {
            InitializeComponent();
        }
    }
}
