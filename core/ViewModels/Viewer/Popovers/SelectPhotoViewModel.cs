using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.PhotosExplorer;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The photos of a photo pin, given by id with the project; read-only or not. Closing returns
    /// the ids of the photos kept and added.
    /// </summary>
    public class SelectPhotoViewModel : BasePhotoViewModel,
        IMvxViewModel<(Guid ProjectId, IReadOnlyList<string> PhotoIds, bool IsReadOnly), IReadOnlyList<string>>
    {
        private (Guid ProjectId, IReadOnlyList<string> PhotoIds, bool IsReadOnly) _pin;

        public SelectPhotoViewModel(PhotoService photoService, IPhotoManager photoManager, IMvxNavigationService navigationService)
            : base(photoService, photoManager, navigationService)
        {
            AddPhotoCommand = new MvxAsyncCommand<object>(view =>
                NavigationService.ShowPopover<SelectPhotoSourceMenuViewModel, BasePhotoViewModel>(this, view, this), _ => !IsReadOnly);
            RemovePhotoCommand = new MvxCommand<PhotoViewModel>(photo => PhotoService.PhotoViewModels.Remove(photo), _ => !IsReadOnly);
            DoneCommand = new MvxAsyncCommand(() => NavigationService.Close<IReadOnlyList<string>>(this, PhotoService.PhotoViewModels.Select(p => p.Photo.Id.ToString()).ToList()));
            CloseCommand = new MvxAsyncCommand(() => NavigationService.Close<IReadOnlyList<string>>(this, _pin.PhotoIds));
        }

        public override bool IsReadOnly => _pin.IsReadOnly;

        /// <summary>
        /// Parameter: the view the add menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> AddPhotoCommand { get; }

        /// <summary>
        /// AddPhotoCommand for a pin that has no photos yet, which the add button runs at once;
        /// null for a pin with photos, which load only after the view shows.
        /// </summary>
        public MvxAsyncCommand<object> AutoAddPhotoCommand => _pin.PhotoIds?.Count > 0 ? null : AddPhotoCommand;

        /// <summary>
        /// Takes the photo off the pin; the photo stays in the project.
        /// </summary>
        public MvxCommand<PhotoViewModel> RemovePhotoCommand { get; }

        public MvxAsyncCommand DoneCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare((Guid ProjectId, IReadOnlyList<string> PhotoIds, bool IsReadOnly) pin) => _pin = pin;

        public override async Task Initialize()
        {
            await PhotoService.Load(_pin.ProjectId, p => _pin.PhotoIds.Contains(p.Id.ToString()));
            foreach (var photo in PhotoService.PhotoViewModels)
                photo.IsReadOnly = IsReadOnly;
        }
    }
}
