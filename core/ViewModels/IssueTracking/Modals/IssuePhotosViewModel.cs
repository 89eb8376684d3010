/*
 * Keeps a working list of issue photos while the user adds or removes them. Each taken or picked
 * image is uploaded at once through the issue service and then joins Photos, and removing one
 * drops it from the list. DoneCommand hands a snapshot of the list to the subclass's Save and then
 * closes; CloseCommand closes without saving.
 */
using System.Collections.ObjectModel;
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Photos taken or picked, uploaded as they are added, and handed to Save when done.
    /// </summary>
    public abstract class IssuePhotosViewModel : BaseViewModel
    {
        private readonly IssueService _issueService;
        private readonly IPhotoManager _photoManager;
        private readonly IMvxNavigationService _navigationService;

        protected IssuePhotosViewModel(IssueService issueService, IPhotoManager photoManager, IMvxNavigationService navigationService)
        {
            _issueService = issueService;
            _photoManager = photoManager;
            _navigationService = navigationService;
            TakePhotoCommand = new MvxAsyncCommand(() => Add(_photoManager.TakePhoto));
            SelectPhotosCommand = new MvxAsyncCommand(() => Add(_photoManager.SelectPhotosFromGallery));
            // The popover is anchored to the view given as the command parameter and receives this
            // view model as its parameter.
            AddPhotoCommand = new MvxAsyncCommand<object>(view =>
                _navigationService.ShowPopover<IssuesPhotoMenuViewModel, IssuePhotosViewModel>(this, view, this));
            RemovePhotoCommand = new MvxCommand<IssuePhoto>(photo => Photos.Remove(photo));
            DoneCommand = new MvxAsyncCommand(async () =>
            {
                // ToList takes a copy, so Save gets a list that later changes to Photos do not
                // alter.
                await Save(Photos.ToList());
                await _navigationService.Close(this);
            });
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public ObservableCollection<IssuePhoto> Photos { get; } = new();

        public MvxAsyncCommand TakePhotoCommand { get; }
        public MvxAsyncCommand SelectPhotosCommand { get; }
        public MvxAsyncCommand<object> AddPhotoCommand { get; }
        public MvxCommand<IssuePhoto> RemovePhotoCommand { get; }
        public MvxAsyncCommand DoneCommand { get; }
        public MvxAsyncCommand CloseCommand { get; }

        protected abstract Task Save(IReadOnlyList<IssuePhoto> photos);

        /// <summary>
        /// Runs the given photo-manager call, treats a null result as no photos, and handles the
        /// results one at a time in the order returned.
        /// </summary>
        private async Task Add(Func<Task<TakeOrSelectPhotoResult[]>> pick)
        {
            foreach (var photo in await pick() ?? Array.Empty<TakeOrSelectPhotoResult>())
            {
                // A cancelled camera gives a result without an image.
                if (photo.PhotoBytes == null && photo.Path == null)
                    continue;
                // Raw bytes are uploaded as they come; a result with only a path is read into
                // bytes first.
                var id = await _issueService.UploadFile(photo.PhotoBytes ?? await _photoManager.PhotoToBytes(photo.Path));
                // A result with a local path is shown from that path. One with only bytes is
                // fetched back through GetPhotos by its new id, and the first photo returned is
                // used.
                Photos.Add(photo.Path != null ? new IssuePhoto(id, photo.Path) : (await _issueService.GetPhotos(new[] { id }))[0]);
            }
        }
    }
}
