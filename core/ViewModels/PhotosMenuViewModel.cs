/*
 * Popover on a photo preview whose commands each close the popover and then call the preview's
 * Share, Annotate or Delete. Annotate and Delete can execute only while the preview's owner is not
 * read-only.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.PhotosExplorer.Modals;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// What can be done with the photo previewed: share, annotate or delete it.
    /// </summary>
    public class PhotosMenuViewModel : BaseViewModel, IMvxViewModel<PhotoPreviewViewModel>
    {
        private PhotoPreviewViewModel _preview;

        public PhotosMenuViewModel(IMvxNavigationService navigationService)
        {
            // Local factory that wraps an action so this popover closes before the action runs.
            // That way the preview is the top screen when Annotate navigates or Delete closes it.
            MvxAsyncCommand Then(Func<Task> action, Func<bool> canExecute = null) => new(async () =>
            {
                await navigationService.Close(this);
                await action();
            }, canExecute);

            ShareCommand = Then(() => _preview.Share());
            AnnotateCommand = Then(() => _preview.Annotate(), () => !_preview.Owner.IsReadOnly);
            DeleteCommand = Then(() => _preview.Delete(), () => !_preview.Owner.IsReadOnly);
        }

        public MvxAsyncCommand ShareCommand { get; }

        public MvxAsyncCommand AnnotateCommand { get; }

        public MvxAsyncCommand DeleteCommand { get; }

        /// <summary>
        /// Must run before any command is checked or executed, since the can-execute checks read
        /// _preview.Owner.
        /// </summary>
        public void Prepare(PhotoPreviewViewModel preview) => _preview = preview;
    }
}
