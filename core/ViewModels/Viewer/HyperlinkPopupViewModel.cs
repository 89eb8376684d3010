/*
 * Backs the popup of a tapped link. Initialize loads the link's target document, and OpenCommand
 * then opens it: a readable file with the system's program, a restricted document on the
 * restricted-access screen, and any other document in a new viewer at the link's page. EditCommand
 * closes the popup and opens the smart-link or hyperlink editor at the link's element, and it is
 * refused for markup links. A missing target or an unreadable file keeps the popup open with an
 * error.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Documents.Modals;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The popup of a tapped link: its target, following it, editing it.
    /// </summary>
    public class HyperlinkPopupViewModel : BaseViewModel, IMvxViewModel<HyperlinkViewModel>
    {
        private readonly HyperlinkService _hyperlinkService;
        private Document _target;
        private string _errorMessage;

        public HyperlinkPopupViewModel(HyperlinkService hyperlinkService, DocumentService documentService, IMvxNavigationService navigationService)
        {
            _hyperlinkService = hyperlinkService;
            OpenCommand = new MvxAsyncCommand(async () =>
            {
                // Target stays null when the link has no target document id or GetDocument gave
                // none, so following the link only shows the error.
                if (Target == null)
                {
                    ErrorMessage = Strings.hyperlink_target_missing;
                    return;
                }

                // A file opens as the browser opens it, with the system's program; the popup stays
                // with the error when the file can't be read.
                if (!Target.IsRestricted && DocumentItemViewModel.IsFileDocument(Target))
                {
                    try
                    {
                        await documentService.OpenFile(Target);
                    }
                    catch (HttpRequestException e)
                    {
                        e.LogException("The file could not be opened");
                        ErrorMessage = Strings.browse_error_file_unavailable;
                        return;
                    }

                    // The popup closes only after the file has opened.
                    await navigationService.Close(this);
                    return;
                }

                // The link is marked followed for both the restricted screen and the viewer, after
                // the popup has closed.
                await navigationService.Close(this);
                Link.IsFollowed = true;
                if (Target.IsRestricted)
                {
                    await navigationService.Navigate<RestrictedAccessViewModel, Document>(Target);
                    return;
                }

                // The viewer is constructed here rather than navigated to by type, so the same
                // instance can be moved to the target page after navigation; TargetPageIndex is
                // passed as is, counting from 0.
                var viewer = Mvx.IoCProvider.IoCConstruct<DocumentViewerViewModel>();
                await navigationService.Navigate(viewer, Target);
                viewer.ChangeOnSwipePage.Execute(Link.Hyperlink.TargetPageIndex);
            });
            EditCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                // Smart links open their own editor; every other link type opens the hyperlink
                // editor.
                if (Link.Hyperlink.HyperlinkType == HyperlinkType.SmartLink)
                    await LinkPopovers.ShowLinkPopover<EditSmartLinkViewModel, HyperlinkViewModel>(Link, Link.View);
                else
                    await LinkPopovers.ShowLinkPopover<EditHyperlinkViewModel, HyperlinkViewModel>(Link, Link.View);
            }, () => Link?.IsMarkup != true);
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public HyperlinkViewModel Link { get; private set; }

        /// <summary>
        /// The linked document; null when it is gone.
        /// </summary>
        public Document Target
        {
            get => _target;
            private set => SetProperty(ref _target, value);
        }

        /// <summary>
        /// Shown from 1: index 0 is page 1.
        /// </summary>
        public int TargetPageNumber => Link.Hyperlink.TargetPageIndex + 1;

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand OpenCommand { get; }

        public MvxAsyncCommand EditCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(HyperlinkViewModel link) => Link = link;

        public override async Task Initialize()
        {
            if (Link.Hyperlink.TargetDocumentId is { } id)
                Target = await _hyperlinkService.GetDocument(id);
        }
    }
}
