/*
 * WPF code-behind for IssuesCategoryContextMenuViewModel that also implements IVerticalCenterPopup
 * and IRelativeLeftOf; its constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Views;
using LannoDor.Core.ViewModels.IssueTracking;

namespace LannoDor.Views.IssueTracking.Modals
{
    /// <summary>
    /// Interaction logic for IssueCategoryContextMenu.xaml
    /// </summary>
    public partial class IssueCategoryContextMenu : MvxWpfView<IssuesCategoryContextMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
    {
        public IssueCategoryContextMenu()
        {
            // Creates the elements that the bindings attach to.
            InitializeComponent();
        }
    }
}
