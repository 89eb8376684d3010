/*
 * Code-behind for the login screen; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views
{
	public partial class LoginView : MvxWpfView<LoginViewModel>
	{
		public LoginView()
		{
			this.InitializeComponent();
		}
	}
}
