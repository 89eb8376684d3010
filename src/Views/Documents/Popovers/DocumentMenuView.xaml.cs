/*
 * Code-behind for the document menu popover view, which also implements IVerticalCenterPopup and
 * IRelativeLeftOf; the constructor only loads the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Documents.Popovers;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.Documents.Popovers
{
  public partial class DocumentMenuView : MvxWpfView<DocumentMenuViewModel>, IVerticalCenterPopup, IRelativeLeftOf
  {
    public DocumentMenuView()
    {
      this.InitializeComponent();
    }
  }
}
