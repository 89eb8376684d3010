using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Messages;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// A hyperlink or smart link shown on the viewer's link layer; tapping it opens its popup.
    /// </summary>
    public class HyperlinkViewModel : MvxNotifyPropertyChanged
    {
        private Hyperlink _hyperlink;
        private bool _hidden;
        private MvxSubscriptionToken _updateToken;

        public HyperlinkViewModel(Hyperlink hyperlink, bool isTemporary = false)
        {
            _hyperlink = hyperlink;
            IsTemporary = isTemporary;
            ShowPopup = new MvxAsyncCommand(() => LinkPopovers.ShowLinkPopover<HyperlinkPopupViewModel, HyperlinkViewModel>(this, View));
        }

        public Hyperlink Hyperlink
        {
            get => _hyperlink;
            private set
            {
                _hyperlink = value;
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// A link being created, not saved yet.
        /// </summary>
        public bool IsTemporary { get; }

        /// <summary>
        /// A hyperlink markup of the annotation layer: followed from its popup, edited as a markup.
        /// </summary>
        public bool IsMarkup { get; init; }

        public bool Hidden
        {
            get => _hidden;
            set => SetProperty(ref _hidden, value);
        }

        /// <summary>
        /// Its popup opened its target: the viewer zooms on it when it shows again.
        /// </summary>
        public bool IsFollowed { get; set; }

        /// <summary>
        /// The link has no target, or its target document is not in the project any more.
        /// </summary>
        public bool ShowWarningIcon => Target == null;

        public string TargetName => Target?.Name;

        public int TargetPageNumber => Hyperlink.TargetPageIndex + 1;

        public MvxAsyncCommand ShowPopup { get; }

        /// <summary>
        /// The link's element on the layer, where its popups are placed.
        /// </summary>
        public object View { get; set; }

        /// <summary>
        /// Follows the saved changes of this link while its element is shown.
        /// </summary>
        public void SubscribeForUpdate() =>
            _updateToken ??= Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<HyperlinkChangedMessage>(message =>
            {
                if (message.Hyperlink.Id == Hyperlink.Id && !message.Deleted)
                    Hyperlink = message.Hyperlink.Copy();
            });

        public void UnsubscribeFromUpdate()
        {
            _updateToken?.Dispose();
            _updateToken = null;
        }

        private Document Target => Hyperlink.TargetDocumentId is { } id ? Mvx.IoCProvider.Resolve<EntityRepository>().Get<Document>(id) : null;
    }
}
