/*
 * WPF code-behind for ShareViewModel that implements IHorizontalCenterPopup and IRelativeBelowOf
 * and whose constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Popovers
{
    public partial class ShareView : MvxWpfView<ShareViewModel>, IHorizontalCenterPopup, IRelativeBelowOf
    {
        public ShareView()
        {
            InitializeComponent();
        }
    }
}
