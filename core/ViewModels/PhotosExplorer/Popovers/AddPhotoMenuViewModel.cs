/*
 * Popover whose two commands each close the popover first and then run the matching command of the
 * photo screen given in Prepare. The camera or the file picker therefore opens with no popover on
 * top.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Core.ViewModels.PhotosExplorer.Popovers
{
    /// <summary>
    /// Where the photos to add come from: the camera or files.
    /// </summary>
    public class AddPhotoMenuViewModel : BaseViewModel, IMvxViewModel<BasePhotoViewModel>
    {
        private BasePhotoViewModel _photos;

        public AddPhotoMenuViewModel(IMvxNavigationService navigationService)
        {
            TakePhotoCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                await _photos.TakePhotoCommand.ExecuteAsync();
            });
            AddFilesCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                await _photos.AddFilesCommand.ExecuteAsync();
            });
        }

        public MvxAsyncCommand TakePhotoCommand { get; }

        public MvxAsyncCommand AddFilesCommand { get; }

        /// <summary>
        /// Must run before either command executes, because _photos stays null until it is set
        /// here.
        /// </summary>
        public void Prepare(BasePhotoViewModel photos) => _photos = photos;
    }
}
