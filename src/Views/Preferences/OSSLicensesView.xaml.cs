/*
 * MvvmCross WPF view for OSSLicensesViewModel that only loads its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels;

namespace LannoDor.Views.Preferences
{
	public partial class OSSLicensesView : MvxWpfView<OSSLicensesViewModel>
	{
		public OSSLicensesView()
		{
			InitializeComponent();
		}
	}
}
