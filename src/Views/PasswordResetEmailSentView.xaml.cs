/*
 * Code-behind for the screen shown after a password reset email is sent; it only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
    public partial class PasswordResetEmailSentView : MvxWpfView<PasswordResetEmailSentViewModel>
    {
        public PasswordResetEmailSentView()
        {
            this.InitializeComponent();
        }
    }
}
