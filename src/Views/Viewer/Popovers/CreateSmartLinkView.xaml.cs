/*
 * Code-behind for the CreateSmartLinkViewModel popover that only loads its XAML and declares
 * IPreventPreviousViewDisabling, adding no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class CreateSmartLinkView : MvxWpfView<CreateSmartLinkViewModel>, IPreventPreviousViewDisabling
    {
        public CreateSmartLinkView()
        {
            InitializeComponent();
        }
    }
}
