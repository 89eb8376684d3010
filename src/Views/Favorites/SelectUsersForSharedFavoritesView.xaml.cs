/*
 * Code-behind for the view bound to SelectUsersForSharedFavoriteViewModel; the constructor only
 * loads the XAML.
 */
using System.Windows;
using MvvmCross.Commands;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.Favorites;

#nullable enable
namespace LannoDor.Views.Favorites
{
  public partial class SelectUsersForSharedFavoritesView : MvxWpfView<SelectUsersForSharedFavoriteViewModel>
  {
    public SelectUsersForSharedFavoritesView()
    {
      this.InitializeComponent();
    }
  }
}
