/*
 * WPF code-behind tied to PhotosExplorerViewModel through MvxWpfView and implementing
 * IPreventPreviousViewDisabling; construction only loads markup.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.PhotosExplorer;

namespace LannoDor.Views.PhotosExplorer
{
    /// <summary>
    /// Interaction logic for PhotosExplorerView.xaml
    /// </summary>
    public partial class PhotosExplorerView : MvxWpfView<PhotosExplorerViewModel>, IPreventPreviousViewDisabling
    {
        public PhotosExplorerView()
        {
            // Must come before any access to named XAML elements.
            InitializeComponent();
        }
    }
}
