/*
 * View typed to SelectUsersForSharedLayerViewModel with no placement interfaces; the code-behind
 * does nothing beyond loading the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.Models;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class SelectUsersForSharedLayerView : MvxWpfView<SelectUsersForSharedLayerViewModel>
    {
        public SelectUsersForSharedLayerView()
        {
            this.InitializeComponent();
        }
    }
}
