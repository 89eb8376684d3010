using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Messages;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The viewer's links and revisions: placing a new hyperlink or smart link on the page shown,
    /// the smart-link menu and list, and comparing the document with a revision. Deleted links
    /// leave the viewer's list.
    /// </summary>
    public class DocumentLinksViewModel : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// The side of a new link, in annotation units.
        /// </summary>
        public const int NewLinkSize = 120;

        private readonly DocumentViewerViewModel _viewer;
        private readonly MvxSubscriptionToken _changedToken;
        private bool _inSmartlinkCreationMode;

        public DocumentLinksViewModel(DocumentViewerViewModel viewer)
        {
            _viewer = viewer;
            var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            CreateHyperlinkCommand = new MvxAsyncCommand(() => Place(HyperlinkType.Hyperlink), () => !InSmartlinkCreationMode);
            CreateSmartLinkCommand = new MvxAsyncCommand(() => Place(HyperlinkType.SmartLink), () => !InSmartlinkCreationMode);
            SmartLinkOptionsCommand = new MvxAsyncCommand<object>(view =>
                LinkPopovers.ShowLinkPopover<SelectSmartLinkOptionViewModel, DocumentLinksViewModel>(this, view, viewer));
            ManageSmartLinksCommand = new MvxAsyncCommand(() =>
                LinkPopovers.ShowLinkPopover<ManageSmartLinksViewModel, IEnumerable<HyperlinkViewModel>>(viewer.Hyperlinks, null, viewer));
            CompareCommand = new MvxAsyncCommand(() =>
                navigationService.ShowInPopoverContext<CompareSelectionViewModel, (Document, Folder)>((viewer.Document, null), LinkPopovers.CompareContext));
            _changedToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<HyperlinkChangedMessage>(message =>
            {
                if (message.Deleted)
                    foreach (var link in viewer.Hyperlinks.Where(l => l.Hyperlink.Id == message.Hyperlink.Id).ToList())
                        viewer.Hyperlinks.Remove(link);
            });
        }

        /// <summary>
        /// A new link is being placed: the viewer lets it move and size.
        /// </summary>
        public bool InSmartlinkCreationMode
        {
            get => _inSmartlinkCreationMode;
            private set
            {
                SetProperty(ref _inSmartlinkCreationMode, value);
                CreateHyperlinkCommand.RaiseCanExecuteChanged();
                CreateSmartLinkCommand.RaiseCanExecuteChanged();
            }
        }

        public MvxAsyncCommand CreateHyperlinkCommand { get; }

        public MvxAsyncCommand CreateSmartLinkCommand { get; }

        /// <summary>
        /// Parameter: the view the menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> SmartLinkOptionsCommand { get; }

        public MvxAsyncCommand ManageSmartLinksCommand { get; }

        public MvxAsyncCommand CompareCommand { get; }

        /// <summary>
        /// Puts a temporary link on the page shown, which the viewer centres, until it is linked
        /// and saved or given up. A hyperlink's editor is a popover, so the viewer stays enabled
        /// and the new link can be moved and sized.
        /// </summary>
        private async Task Place(HyperlinkType type)
        {
            var smartLink = type == HyperlinkType.SmartLink;
            var link = new HyperlinkViewModel(new Hyperlink
            {
                ProjectId = _viewer.ProjectId,
                DocumentId = _viewer.DocumentId,
                PageIndex = _viewer.CurrentPageIndex,
                Width = NewLinkSize,
                Height = NewLinkSize,
                HyperlinkType = type,
                HyperlinkShape = smartLink ? HyperlinkShape.Circle : HyperlinkShape.Rectangle
            }, true);
            _viewer.Hyperlinks.Add(link);
            InSmartlinkCreationMode = true;
            try
            {
                var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                var saved = smartLink
                    ? await navigationService.Navigate<CreateSmartLinkViewModel, HyperlinkViewModel, bool>(link)
                    : await navigationService.ShowInPopoverContext<CreateHyperlinkViewModel, HyperlinkViewModel, bool>(link, LinkPopovers.HyperlinkContext);
                if (saved)
                    _viewer.Hyperlinks.Add(new HyperlinkViewModel(link.Hyperlink));
            }
            finally
            {
                InSmartlinkCreationMode = false;
                _viewer.Hyperlinks.Remove(link);
            }
        }
    }
}
