/*
 * Code-behind for the authorization server selection screen; InitializeComponent loads its XAML
 * layout, and MvvmCross supplies the typed view model.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
    public partial class AuthorizationServerSelectionView : MvxWpfView<AuthorizationServerSelectionViewModel>
    {
        public AuthorizationServerSelectionView()
        {
            this.InitializeComponent();
        }
    }
}
