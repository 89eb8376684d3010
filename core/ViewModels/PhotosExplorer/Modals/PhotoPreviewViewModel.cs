using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.ViewModels.PhotosExplorer.Modals
{
    /// <summary>
    /// One photo of a screen's photos, with the next and previous ones a swipe away.
    /// </summary>
    public class PhotoPreviewViewModel : BaseViewModel, IMvxViewModel<(BasePhotoViewModel Owner, PhotoViewModel Photo)>
    {
        private readonly IMvxNavigationService _navigationService;
        private PhotoViewModel _photo;

        public PhotoPreviewViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            NextCommand = new MvxCommand(() => Photo = Owner.Photos[Index + 1], () => Index + 1 < Owner.Photos.Count);
            PreviousCommand = new MvxCommand(() => Photo = Owner.Photos[Index - 1], () => Index > 0);
            FullScreenCommand = new MvxAsyncCommand(Annotate);
            MenuCommand = new MvxAsyncCommand<object>(view => _navigationService.ShowPopover<PhotosMenuViewModel, PhotoPreviewViewModel>(this, view, this));
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public BasePhotoViewModel Owner { get; private set; }

        public PhotoViewModel Photo
        {
            get => _photo;
            private set
            {
                SetProperty(ref _photo, value);
                NextCommand.RaiseCanExecuteChanged();
                PreviousCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Bound to the swipe to the left.
        /// </summary>
        public MvxCommand NextCommand { get; }

        /// <summary>
        /// Bound to the swipe to the right.
        /// </summary>
        public MvxCommand PreviousCommand { get; }

        public MvxAsyncCommand FullScreenCommand { get; }

        /// <summary>
        /// Parameter: the view the photo's menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> MenuCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private int Index => Owner.Photos.ToList().IndexOf(Photo);

        public void Prepare((BasePhotoViewModel Owner, PhotoViewModel Photo) parameter)
        {
            Owner = parameter.Owner;
            Photo = parameter.Photo;
        }

        public Task Share() => Owner.Share(Photo);

        public Task Annotate() => _navigationService.Navigate<FullScreenPhotoViewModel, (BasePhotoViewModel, PhotoViewModel)>((Owner, Photo));

        /// <summary>
        /// Deletes the photo shown, then shows the next one, or the previous one after the last;
        /// closes when none is left.
        /// </summary>
        public async Task Delete()
        {
            var index = Index;
            await Owner.Delete(Photo);
            if (Owner.Photos.Count == 0)
                await _navigationService.Close(this);
            else
                Photo = Owner.Photos[Math.Min(index, Owner.Photos.Count - 1)];
        }
    }
}
