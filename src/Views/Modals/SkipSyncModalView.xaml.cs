/*
 * WPF code-behind for SkipSyncModalViewModel that implements both IHorizontalCenterPopup and
 * IVerticalCenterPopup.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Modals;

namespace LannoDor.Views.Modals
{
    public partial class SkipSyncModalView : MvxWpfView<SkipSyncModalViewModel>, IHorizontalCenterPopup, IVerticalCenterPopup
    {
        public SkipSyncModalView()
        {
            // Loads the XAML.
            InitializeComponent();
        }
    }
}
