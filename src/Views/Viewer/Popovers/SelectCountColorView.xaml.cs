/*
 * Popover view for SelectCountColorViewModel with the same two placement interfaces as the
 * compare-colour view; it only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectCountColorView : MvxWpfView<SelectCountColorViewModel>,
        IRelativeBelowOf,
        IRelativeAlignWithRightOf
    {
        public SelectCountColorView()
        {
            this.InitializeComponent();
        }
    }
}
