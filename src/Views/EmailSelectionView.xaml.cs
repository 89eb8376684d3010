/*
 * Code-behind for the email selection screen; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;
using LannoDor.Helpers;

namespace LannoDor.Views
{
    public partial class EmailSelectionView : MvxWpfView<EmailSelectionViewModel>
    {
        public EmailSelectionView()
        {
            this.InitializeComponent();
        }
    }
}
