/*
 * Popover view for SelectMeasureGroupColorViewModel, tagged IRelativeBelowOf and
 * IRelativeAlignWithRightOf; its only code is the XAML load.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectMeasureGroupColorView : MvxWpfView<SelectMeasureGroupColorViewModel>,
        IRelativeBelowOf,
        IRelativeAlignWithRightOf
    {
        public SelectMeasureGroupColorView()
        {
            this.InitializeComponent();
        }
    }
}
