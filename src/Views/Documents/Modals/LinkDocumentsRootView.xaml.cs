/*
 * Code-behind for the view bound to LinkDocumentsRootViewModel; the constructor only loads the
 * XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Documents.Modals;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.Documents.Modals
{
  public partial class LinkDocumentsRootView : MvxWpfView<LinkDocumentsRootViewModel>
  {
    public LinkDocumentsRootView() => this.InitializeComponent();
  }
}
