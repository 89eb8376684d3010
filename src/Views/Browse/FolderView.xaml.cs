using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Views.Browse
{
    /// <summary>
    /// A project's folders, documents and favourites. Its Slider "ThumbnailSize" sizes the
    /// thumbnails (ThumbnailSizeBehavior).
    /// </summary>
    [MvxContentPresentation]
    public partial class FolderView : MvxWpfView<FolderViewModel>
    {
        public FolderView()
        {
            InitializeComponent();
        }
    }
}
