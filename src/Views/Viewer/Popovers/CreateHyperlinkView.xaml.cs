/*
 * Code-behind for the CreateHyperlinkViewModel popover that only loads its XAML and marks itself
 * with IUsePopupContainerForPlacement, adding no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class CreateHyperlinkView : MvxWpfView<CreateHyperlinkViewModel>, IUsePopupContainerForPlacement
    {
        public CreateHyperlinkView()
        {
            InitializeComponent();
        }
    }
}
