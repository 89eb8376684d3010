/*
 * WPF code-behind for SyncStatusPopupViewModel that implements IHorizontalCenterPopup and
 * IRelativeBelowOf; it only loads its XAML on construction.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views.Popovers
{
    public partial class SyncStatusPopupView : MvxWpfView<SyncStatusPopupViewModel>, IHorizontalCenterPopup, IRelativeBelowOf
    {
        public SyncStatusPopupView()
        {
            InitializeComponent();
        }
    }
}
