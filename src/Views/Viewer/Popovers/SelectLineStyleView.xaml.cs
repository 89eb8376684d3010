/*
 * Popover view for SelectLineStyleViewModel, tagged IRelativeLeftOf and IRelativeAlignWithTopOf;
 * the constructor just loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectLineStyleView : MvxWpfView<SelectLineStyleViewModel>,
        IRelativeLeftOf,
        IRelativeAlignWithTopOf
    {
        public SelectLineStyleView()
        {
            this.InitializeComponent();
        }
    }
}
