/*
 * A two-choice popover that passes each choice on to the IssuePhotosViewModel given in Prepare.
 * Each command first closes this popover, then runs the matching command of that model. Prepare
 * must run before either command is used, since both read _photos.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.IssueTracking.Modals;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Where an issue's photos come from: the camera or files.
    /// </summary>
    public class IssuesPhotoMenuViewModel : BaseViewModel, IMvxViewModel<IssuePhotosViewModel>
    {
        private IssuePhotosViewModel _photos;

        public IssuesPhotoMenuViewModel(IMvxNavigationService navigationService)
        {
            TakePhotoCommand = new MvxAsyncCommand(async () =>
            {
                // Closing first means the camera or file picker opens only after this popover is
                // gone.
                await navigationService.Close(this);
                await _photos.TakePhotoCommand.ExecuteAsync();
            });
            SelectPhotosCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                await _photos.SelectPhotosCommand.ExecuteAsync();
            });
        }

        public MvxAsyncCommand TakePhotoCommand { get; }

        public MvxAsyncCommand SelectPhotosCommand { get; }

        public void Prepare(IssuePhotosViewModel photos) => _photos = photos;
    }
}
