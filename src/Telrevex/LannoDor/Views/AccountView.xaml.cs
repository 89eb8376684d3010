/*
 * Code-behind for the account view; it only loads its XAML.
 */
using System.Windows.Controls;
using MvvmCross.Core;
using MvvmCross.Platforms.Wpf.Views;

namespace Telrevex.LannoDor.Views
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : MvxWpfView
    {
        public AccountView()
        {
            InitializeComponent();
        }
    }
}
