/*
 * A two-choice menu that closes itself first, then runs either the create or the manage command of
 * the DocumentLinksViewModel given in Prepare.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The smart-link menu: place a new smart link or manage the page's.
    /// </summary>
    public class SelectSmartLinkOptionViewModel : BaseViewModel, IMvxViewModel<DocumentLinksViewModel>
    {
        private DocumentLinksViewModel _links;

        public SelectSmartLinkOptionViewModel(IMvxNavigationService navigationService)
        {
            SelectCommand = new MvxAsyncCommand<SmartLinkOption>(async option =>
            {
                await navigationService.Close(this);
                // Any option other than Create runs the manage command. Because the menu closes
                // first, the next screen opens without it still showing.
                await (option == SmartLinkOption.Create ? _links.CreateSmartLinkCommand : _links.ManageSmartLinksCommand).ExecuteAsync();
            });
        }

        public MvxAsyncCommand<SmartLinkOption> SelectCommand { get; }

        public void Prepare(DocumentLinksViewModel links) => _links = links;
    }
}
