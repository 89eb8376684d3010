/*
 * Code-behind for the recently viewed section; it only loads its XAML.
 */
using System.Windows.Controls;

namespace LannoDor.Views.Viewer
{
    public partial class RecentlyViewedSection : UserControl
    {
        public RecentlyViewedSection()
        {
            InitializeComponent();
        }
    }
}
