/*
 * Code-behind for the stack comparer; it only loads its XAML.
 */
using System.Windows.Controls;

namespace LannoDor.Views.Viewer
{
    public partial class StackComparer : UserControl
    {
        public StackComparer()
        {
            InitializeComponent();
        }
    }
}
