/*
 * Code-behind for the side-by-side comparer; it only loads its XAML.
 */
using System.Windows.Controls;

namespace LannoDor.Views.Viewer
{
    public partial class SideBySideComparer : UserControl
    {
        public SideBySideComparer()
        {
            InitializeComponent();
        }
    }
}
