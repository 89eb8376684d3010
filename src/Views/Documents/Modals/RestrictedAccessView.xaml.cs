/*
 * Code-behind for the view bound to RestrictedAccessViewModel; the constructor only loads the
 * XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Controls;
using LannoDor.Core.ViewModels.Documents.Modals;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.Documents.Modals
{
  public partial class RestrictedAccessView : MvxWpfView<RestrictedAccessViewModel>
  {
    public RestrictedAccessView()
    {
      this.InitializeComponent();
    }
  }
}
