using MvvmCross.Navigation;
using LannoDor.Core.ViewModels.PhotosExplorer.Popovers;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The add menu of a photo pin's photos: the camera or files.
    /// </summary>
    public class SelectPhotoSourceMenuViewModel : AddPhotoMenuViewModel
    {
        public SelectPhotoSourceMenuViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }
    }
}
