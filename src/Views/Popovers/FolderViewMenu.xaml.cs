/*
 * MvvmCross WPF view for FolderViewMenuViewModel; it loads its XAML and declares
 * IVerticalCenterPopup and IRelativeLeftOf.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Views.Popovers
{
    public partial class FolderViewMenu : MvxWpfView<FolderViewMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public FolderViewMenu()
        {
            InitializeComponent();
        }
    }
}
