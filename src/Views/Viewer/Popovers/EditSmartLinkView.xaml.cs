/*
 * Code-behind for the EditSmartLinkViewModel popover; it only loads its XAML and declares no
 * placement interfaces.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class EditSmartLinkView : MvxWpfView<EditSmartLinkViewModel>
    {
        public EditSmartLinkView()
        {
            InitializeComponent();
        }
    }
}
