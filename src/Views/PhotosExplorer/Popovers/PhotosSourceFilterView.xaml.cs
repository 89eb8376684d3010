/*
 * WPF code-behind for PhotosSourceFilterViewModel that implements IHorizontalCenterPopup and
 * IRelativeBelowOf; the constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.PhotosExplorer.Popovers;

namespace LannoDor.Views.PhotosExplorer.Popovers
{
    public partial class PhotosSourceFilterView : MvxWpfView<PhotosSourceFilterViewModel>, IHorizontalCenterPopup, IRelativeBelowOf
    {
        public PhotosSourceFilterView()
        {
            InitializeComponent();
        }
    }
}
