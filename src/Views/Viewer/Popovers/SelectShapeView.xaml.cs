/*
 * Popover view for SelectShapeViewModel, tagged IRelativeLeftOf and IVerticalCenterPopup; the
 * constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectShapeView : MvxWpfView<SelectShapeViewModel>,
        IRelativeLeftOf,
        IVerticalCenterPopup
    {
        public SelectShapeView()
        {
            this.InitializeComponent();
        }
    }
}
