/*
 * Code-behind for the EstimateLegendPopupViewModel popover that only loads its XAML and declares
 * the IRelativeBelowOf and IRelativeRightOf placement interfaces.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class EstimateLegendPopupView : MvxWpfView<EstimateLegendPopupViewModel>, IRelativeBelowOf,
        IRelativeRightOf
    {
        public EstimateLegendPopupView()
        {
            InitializeComponent();
        }
    }
}
