/*
 * Popover view for SelectPhotoViewModel that implements both the horizontal and the vertical
 * centre-popup interfaces and only loads its XAML.
 */
using System.Windows;
using System.Windows.Media.Animation;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectPhotoView : MvxWpfView<SelectPhotoViewModel>,
        IHorizontalCenterPopup,
        IVerticalCenterPopup
    {
        public SelectPhotoView()
        {
            this.InitializeComponent();
        }
    }
}
