/*
 * Popover view for SelectCompareColorViewModel, declared below-of and right-aligned through its
 * interfaces; the code-behind only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectCompareColorView : MvxWpfView<SelectCompareColorViewModel>,
        IRelativeBelowOf,
        IRelativeAlignWithRightOf
    {
        public SelectCompareColorView()
        {
            this.InitializeComponent();
        }
    }
}
