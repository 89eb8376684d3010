/*
 * Popover view for SelectSmartLinkOptionViewModel, tagged IRelativeLeftOf and
 * IVerticalCenterPopup; its only code is the XAML load.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectSmartLinkOptionView : MvxWpfView<SelectSmartLinkOptionViewModel>,
        IRelativeLeftOf,
        IVerticalCenterPopup
    {
        public SelectSmartLinkOptionView()
        {
            this.InitializeComponent();
        }
    }
}
