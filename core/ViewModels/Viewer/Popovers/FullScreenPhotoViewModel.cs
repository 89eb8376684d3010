using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.PhotosExplorer;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// A photo full screen, annotated where its screen allows; saving keeps the annotated copy as a
    /// new photo.
    /// </summary>
    public class FullScreenPhotoViewModel : BaseViewModel, IMvxViewModel<(BasePhotoViewModel Owner, PhotoViewModel Photo)>
    {
        private BasePhotoViewModel _owner;

        public FullScreenPhotoViewModel(IMvxNavigationService navigationService, AnnotationService annotationService)
        {
            Layers = new SimpleLayersViewModel(annotationService);
            SavePhotoCommand = new MvxAsyncCommand<byte[]>(async image =>
            {
                await _owner.AddCopy(Photo, image);
                await navigationService.Close(this);
            }, _ => CanAnnotatePhoto);
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public PhotoViewModel Photo { get; private set; }

        /// <summary>
        /// The markups drawn over the photo; they are kept only in the saved copy.
        /// </summary>
        public SimpleLayersViewModel Layers { get; }

        public bool CanAnnotatePhoto => !_owner.IsReadOnly;

        /// <summary>
        /// Parameter: the annotated image (PNG).
        /// </summary>
        public MvxAsyncCommand<byte[]> SavePhotoCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare((BasePhotoViewModel Owner, PhotoViewModel Photo) parameter)
        {
            _owner = parameter.Owner;
            Photo = parameter.Photo;
        }
    }
}
