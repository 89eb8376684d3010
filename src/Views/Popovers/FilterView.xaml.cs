/*
 * MvvmCross WPF view for FilterViewModel that loads its XAML and declares IHorizontalCenterPopup,
 * IRelativeBelowOf and IAutoAjustHeight.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views.Popovers
{
    public partial class FilterView : MvxWpfView<FilterViewModel>, IHorizontalCenterPopup, IRelativeBelowOf, IAutoAjustHeight
    {
        public FilterView()
        {
            InitializeComponent();
        }
    }
}
