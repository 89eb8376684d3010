/*
 * Code-behind for the view bound to DocumentPreviewViewModel; the constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Controls;
using LannoDor.Core.ViewModels.Documents.Modals;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.Documents.Modals
{
  public partial class DocumentPreviewView : MvxWpfView<DocumentPreviewViewModel>
  {
    public DocumentPreviewView()
    {
      this.InitializeComponent();
    }
  }
}
