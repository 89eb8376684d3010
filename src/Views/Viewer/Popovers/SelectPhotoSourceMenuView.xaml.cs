/*
 * Popover view for SelectPhotoSourceMenuViewModel, tagged IHorizontalCenterPopup and
 * IRelativeAboveOf; the code-behind only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectPhotoSourceMenuView : MvxWpfView<SelectPhotoSourceMenuViewModel>,
        IHorizontalCenterPopup,
        IRelativeAboveOf
    {
        public SelectPhotoSourceMenuView()
        {
            this.InitializeComponent();
        }
    }
}
