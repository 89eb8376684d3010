/*
 * Popover view for PinMenuViewModel, marked with IVerticalCenterPopup and IRelativeLeftOf; the
 * code-behind only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class PinMenuView : MvxWpfView<PinMenuViewModel>,
        IVerticalCenterPopup,
        IRelativeLeftOf
    {
        public PinMenuView()
        {
            this.InitializeComponent();
        }
    }
}
