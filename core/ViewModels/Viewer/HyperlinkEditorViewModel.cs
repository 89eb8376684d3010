/*
 * Base of the link editors. Prepare receives the link and its page, Initialize loads the saved
 * target document, and ChooseTargetCommand replaces that document with one picked in the hyperlink
 * popover context. Save writes the target id and zero-based page index into the link's Hyperlink,
 * saves it, then closes with true, while CancelCommand closes with false. Choosing a different
 * target clears the error that Save left.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Documents.Modals;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Chooses the target document and page of a link and saves it; the result tells whether it
    /// was saved. A link without a target is refused.
    /// </summary>
    public abstract class HyperlinkEditorViewModel : BaseViewModel, IMvxViewModel<HyperlinkViewModel, bool>
    {
        private Document _targetDocument;
        private int _targetPageNumber = 1;
        private string _errorMessage;

        protected HyperlinkEditorViewModel(HyperlinkService hyperlinkService, IMvxNavigationService navigationService)
        {
            HyperlinkService = hyperlinkService;
            NavigationService = navigationService;
            ChooseTargetCommand = new MvxAsyncCommand(async () =>
            {
                // The picker returns the chosen document id as a string, or null when dismissed,
                // in which case the current target stays.
                var id = await NavigationService.ShowInPopoverContext<LinkDocumentsRootViewModel, Guid, string>(Link.Hyperlink.ProjectId, LinkPopovers.HyperlinkContext);
                if (id != null)
                    TargetDocument = await HyperlinkService.GetDocument(Guid.Parse(id));
            });
            SaveCommand = new MvxAsyncCommand(Save);
            CancelCommand = new MvxAsyncCommand(() => NavigationService.Close(this, false));
        }

        protected HyperlinkService HyperlinkService { get; }

        protected IMvxNavigationService NavigationService { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public HyperlinkViewModel Link { get; private set; }

        public Document TargetDocument
        {
            get => _targetDocument;
            set
            {
                // Only an actual change clears ErrorMessage; setting the same document again keeps
                // the error.
                if (SetProperty(ref _targetDocument, value))
                    ErrorMessage = null;
            }
        }

        /// <summary>
        /// From 1.
        /// </summary>
        public int TargetPageNumber
        {
            get => _targetPageNumber;
            // Values below 1 are raised to 1, so 0 or -3 becomes 1.
            set => SetProperty(ref _targetPageNumber, Math.Max(1, value));
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand ChooseTargetCommand { get; }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public virtual void Prepare(HyperlinkViewModel link)
        {
            Link = link;
            // The stored index counts from 0 and the shown number from 1: index 4 shows page 5.
            TargetPageNumber = link.Hyperlink.TargetPageIndex + 1;
        }

        public override async Task Initialize()
        {
            if (Link.Hyperlink.TargetDocumentId is { } id)
                TargetDocument = await HyperlinkService.GetDocument(id);
        }

        private async Task Save()
        {
            // Without a target nothing is saved, and the editor stays open showing the error.
            if (TargetDocument == null)
            {
                ErrorMessage = Strings.hyperlink_no_target;
                return;
            }

            var hyperlink = Link.Hyperlink;
            hyperlink.TargetDocumentId = TargetDocument.Id;
            // Page 5 is stored back as index 4.
            hyperlink.TargetPageIndex = TargetPageNumber - 1;
            await HyperlinkService.Save(hyperlink);
            await NavigationService.Close(this, true);
        }
    }
}
