/*
 * Gives the shared link editor a delete command, which removes the saved link through the link
 * service and then closes the screen with true as its result.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Changes the target of a saved link, or deletes the link.
    /// </summary>
    public class EditHyperlinkViewModel : HyperlinkEditorViewModel
    {
        public EditHyperlinkViewModel(HyperlinkService hyperlinkService, IMvxNavigationService navigationService)
            : base(hyperlinkService, navigationService)
        {
            DeleteCommand = new MvxAsyncCommand(async () =>
            {
                await HyperlinkService.Delete(Link.Hyperlink);
                // This runs only after the delete completes, so if the delete throws, the screen
                // stays open.
                await NavigationService.Close(this, true);
            });
        }

        public MvxAsyncCommand DeleteCommand { get; }
    }
}
