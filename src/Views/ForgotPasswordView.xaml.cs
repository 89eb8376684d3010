/*
 * Code-behind for the forgot password screen; the constructor only calls InitializeComponent.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
    public partial class ForgotPasswordView : MvxWpfView<ForgotPasswordViewModel>
    {
        public ForgotPasswordView()
        {
            this.InitializeComponent();
        }
    }
}
