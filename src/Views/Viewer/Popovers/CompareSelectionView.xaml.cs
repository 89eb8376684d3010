/*
 * Code-behind for the compare-selection popover, bound to CompareSelectionViewModel; it loads its
 * XAML and implements IUsePopupContainerForPlacement.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class CompareSelectionView : MvxWpfView<CompareSelectionViewModel>, IUsePopupContainerForPlacement
    {

        public CompareSelectionView()
        {
            InitializeComponent();
        }
    }
}
