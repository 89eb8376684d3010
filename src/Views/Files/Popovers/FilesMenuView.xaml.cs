/*
 * Code-behind for a files menu popover, typed to FilesMenuViewModel and also implementing
 * IVerticalCenterPopup and IRelativeLeftOf; its only logic is loading its XAML.
 */
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Files.Popovers;

namespace LannoDor.Views.Files.Popovers
{
    /// <summary>
    /// Interaction logic for FilesMenuView.xaml
    /// </summary>
    public partial class FilesMenuView : MvxWpfView<FilesMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public FilesMenuView()
        {
            // Loads the XAML layout; every binding to FilesMenuViewModel is declared there.
            InitializeComponent();
        }
    }
}
