/*
 * WPF code-behind for AddPhotoMenuViewModel that implements IVerticalCenterPopup and
 * IRelativeLeftOf and only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.PhotosExplorer.Popovers;

namespace LannoDor.Views.PhotosExplorer.Popovers
{
    public partial class AddPhotoMenuView : MvxWpfView<AddPhotoMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public AddPhotoMenuView()
        {
            InitializeComponent();
        }
    }
}
