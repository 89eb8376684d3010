/*
 * WPF code-behind for ShareImageViewModel that implements IHorizontalCenterPopup and
 * IRelativeBelowOf; construction only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Popovers
{
    public partial class ShareImageView : MvxWpfView<ShareImageViewModel>, IHorizontalCenterPopup, IRelativeBelowOf
    {
        public ShareImageView()
        {
            InitializeComponent();
        }
    }
}
