using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.PhotosExplorer;
using LannoDor.Core.ViewModels.PhotosExplorer.Modals;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// A screen of photos (PhotoService.PhotoViewModels) to which photos are added from the camera
    /// or from files, each uploaded as it is added.
    /// </summary>
    public abstract class BasePhotoViewModel : BaseViewModel
    {
        private readonly IPhotoManager _photoManager;
        private string _error;

        protected BasePhotoViewModel(PhotoService photoService, IPhotoManager photoManager, IMvxNavigationService navigationService)
        {
            PhotoService = photoService;
            _photoManager = photoManager;
            NavigationService = navigationService;
            TakePhotoCommand = new MvxAsyncCommand(() => Add(_photoManager.TakePhoto), () => !IsReadOnly);
            AddFilesCommand = new MvxAsyncCommand(() => Add(_photoManager.OpenFiles), () => !IsReadOnly);
            OpenPhotoCommand = new MvxAsyncCommand<PhotoViewModel>(photo =>
                NavigationService.Navigate<PhotoPreviewViewModel, (BasePhotoViewModel, PhotoViewModel)>((this, photo)));
        }

        public PhotoService PhotoService { get; }

        /// <summary>
        /// The photos shown, in order.
        /// </summary>
        public virtual IReadOnlyList<PhotoViewModel> Photos => PhotoService.PhotoViewModels;

        public virtual bool IsReadOnly => false;

        /// <summary>
        /// Why the last photos added were not all taken.
        /// </summary>
        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public MvxAsyncCommand TakePhotoCommand { get; }

        public MvxAsyncCommand AddFilesCommand { get; }

        public MvxAsyncCommand<PhotoViewModel> OpenPhotoCommand { get; }

        protected IMvxNavigationService NavigationService { get; }

        /// <summary>
        /// Saves the annotated copy of photo as a new photo.
        /// </summary>
        public Task<PhotoViewModel> AddCopy(PhotoViewModel photo, byte[] image) => PhotoService.Add(image, photo.Name, photo.Photo.Source);

        public Task Delete(PhotoViewModel photo) => PhotoService.Delete(photo);

        /// <summary>
        /// Lets the user save a copy of the photo's image.
        /// </summary>
        public async Task Share(PhotoViewModel photo)
        {
            var path = await PhotoService.GetLocalPath(photo);
            await NavigationService.ChangePresentation(new ShowShareFilePopoverViewModelHint
            {
                FilePath = path, FileName = photo.Name, FileType = PhotoService.FileTypeOf(path)
            });
        }

        /// <summary>
        /// Uploads the images picked; one that is not an image is refused. A photo taken to be
        /// annotated opens full screen.
        /// </summary>
        private async Task Add(Func<Task<TakeOrSelectPhotoResult[]>> pick)
        {
            Error = null;
            foreach (var result in await pick() ?? Array.Empty<TakeOrSelectPhotoResult>())
            {
                // A cancelled camera gives a result without an image.
                var image = result.PhotoBytes ?? (result.Path != null ? await _photoManager.PhotoToBytes(result.Path) : null);
                if (image == null)
                    continue;
                if (!PhotoService.IsImage(image))
                {
                    Error = string.Format(Strings.photo_error_not_an_image, result.OriginalFileName);
                    continue;
                }

                var photo = await PhotoService.Add(image, result.OriginalFileName, result.IsFromCamera ? PhotoSource.Camera : PhotoSource.File);
                if (result.ShouldEdit)
                    await NavigationService.Navigate<FullScreenPhotoViewModel, (BasePhotoViewModel, PhotoViewModel)>((this, photo));
            }
        }
    }
}
