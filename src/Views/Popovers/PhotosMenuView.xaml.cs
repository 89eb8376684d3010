/*
 * WPF code-behind for PhotosMenuViewModel that implements IVerticalCenterPopup and
 * IRelativeLeftOf; it only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views.Popovers
{
    public partial class PhotosMenuView : MvxWpfView<PhotosMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public PhotosMenuView()
        {
            InitializeComponent();
        }
    }
}
