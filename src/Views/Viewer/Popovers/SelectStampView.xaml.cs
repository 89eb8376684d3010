/*
 * Popover view built on the non-generic MvxWpfView, so its ViewModel is untyped here; it only
 * loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectStampView : MvxWpfView,
        IRelativeLeftOf,
        IVerticalCenterPopup
    {
        public SelectStampView()
        {
            this.InitializeComponent();
        }
    }
}
