/*
 * Code-behind for the shared favorites management screen: an MvvmCross WPF view typed to
 * ManageSharedFavoritesViewModel whose layout comes from its XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Favorites;

namespace LannoDor.Views.Favorites
{
    /// <summary>
    /// Interaction logic for ManageSharedFavoritesView.xaml
    /// </summary>
    public partial class ManageSharedFavoritesView : MvxWpfView<ManageSharedFavoritesViewModel>
	{
		public ManageSharedFavoritesView()
		{
			// Builds the element tree declared in the matching XAML file.
			InitializeComponent();
		}
	}
}
